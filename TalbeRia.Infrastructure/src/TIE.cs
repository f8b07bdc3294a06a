namespace TalbeRia.Infrastructure
{
    /// <summary>
    /// Names used in template files.
    /// </summary>
    public static class TIE
    {
        /// <summary>
        /// The local names of the root element of a template file.
        /// </summary>
        public static class TemplateRootNames
        {
            /// <summary>
            /// The root of a label written by the XML serialization context (version 2).
            /// </summary>
            public const string BackwardCompatibility = "StudioGraph";

            /// <summary>
            /// The root of an older template document (version 1).
            /// </summary>
            public const string Document = "Document";
        }
    }
}
