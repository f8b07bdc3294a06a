namespace TalbeRia.GHSWizard.Properties
{
    /// <summary>
    /// Fixed strings of the GHS texts.
    /// </summary>
    public static class Strings
    {
        /// <summary>
        /// Marks a place in a precautionary statement text that each product fills in, e.g.
        /// "Dispose of contents/container to &lt;!&gt;.".
        /// </summary>
        public const string BlankSpace = "<!>";
    }
}
