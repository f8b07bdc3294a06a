namespace TalbeRia.App
{
    /// <summary>
    /// Where a label that the editor opens came from.
    /// </summary>
    public enum OpenLabelSource
    {
        CommandLine
    }
}
