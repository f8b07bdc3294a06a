namespace TalbeRia.Infrastructure
{
    /// <summary>
    /// The file extensions of label files, with their leading dot.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// A label saved by this program.
        /// </summary>
        public const string XmlTacEncryptedFile = ".label";

        /// <summary>
        /// An older XML template file.
        /// </summary>
        public const string XmlTacFile = ".xml2";
    }
}
