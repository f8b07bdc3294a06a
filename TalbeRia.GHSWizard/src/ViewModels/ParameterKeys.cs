namespace TalbeRia.GHSWizard.ViewModels
{
    /// <summary>
    /// Keys of the parameters the supply step hands to the print preview and the label editor.
    /// </summary>
    public static class ParameterKeys
    {
        /// <summary>
        /// The generated label (BrarelioLabelTemplate).
        /// </summary>
        public const string NavigationParameterKey_LabelTemplate = "label";

        /// <summary>
        /// The view to return to.
        /// </summary>
        public const string NavigationParameterKey_Return = "return";
    }
}
