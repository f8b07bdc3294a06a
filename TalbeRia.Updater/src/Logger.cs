/*
 * Appends timestamped lines to a per-user log file, from either a message or an exception's full
 * text. The static constructor sets the path and creates its folder once, before any call.
 */
using System;
using System.IO;
using System.Text;

namespace TalbeRia.Updater {

    public static class Logger {

        #region Private Variables

        private static string logFilePath;

        #endregion

        #region Public Methods

        static Logger() {
            // Resolves to <Personal folder>\TalbeRia\Logs\Updater.log; CreateDirectory does
            // nothing when the folder already exists.
            logFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "TalbeRia", "Logs", "Updater.log");
            Directory.CreateDirectory(Path.GetDirectoryName(logFilePath));
        }

        public static void Log(this Exception e) {
            Logger.Log(e.ToString());
        }

        public static void Log(this string message) {
            var sb = new StringBuilder();
            sb.Append(DateTime.Now.ToString());
            sb.Append(": ");
            sb.Append(message);
            sb.AppendLine();
            if (!String.IsNullOrEmpty(logFilePath)) {
                File.AppendAllText(logFilePath, sb.ToString());
            }
        }

        #endregion
    }
}
