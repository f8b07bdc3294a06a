namespace TalbeRia.PipeWizard
{
    /// <summary>
    /// Keys under which a wizard hands its label to print preview and the editor; the receivers
    /// read the template under "label" and the screen it came from under "Source".
    /// </summary>
    public static class NavigationParameterNames
    {
        public static readonly string Label = "label";

        public static readonly string Source = "Source";
    }
}
