namespace TalbeRia.App
{
    /// <summary>
    /// Fixed names the app uses for its files, folders, command-line switches and resources.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The splash image, a resource of the app's assembly.
        /// </summary>
        public static readonly string SplashScreenImagePath = "Resources/SplashScreen.png";

        /// <summary>
        /// Arguments starting with this are switches, not a file to open, so "-admin" and the
        /// verbose switch never reach the file check.
        /// </summary>
        public static readonly string WindowsCommandLineStart = "-";

        public static readonly string LoggerVerboseIndicator = "-verbose";

        public static readonly string ApplicationIndexFileName = "Labels and Databases - Index.xml";

        /// <summary>
        /// The logs folder an older version kept under My Labels.
        /// </summary>
        public static readonly string DirectoryMyLogsName = "Logs";

        public static readonly string HttpLogFileName = "httpErrorLog.xml";

        /// <summary>
        /// Appended to a custom supply's code for its LT9 (dash-C) form.
        /// </summary>
        public static readonly string LT9Suffix = "-C";

        /// <summary>
        /// The extension labels are saved with.
        /// </summary>
        public static readonly string LabelFileExtension = TalbeRia.Infrastructure.Extensions.XmlTacEncryptedFile;

        /// <summary>
        /// Key of the generic label wizard's icon in the application resources.
        /// </summary>
        public static readonly string SSLEditorShapeIcon = "SSLEditorShapeIcon";
    }
}
