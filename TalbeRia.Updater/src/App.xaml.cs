/*
 * Builds default Options at startup, then parses the command-line arguments. Only when parsing
 * succeeds are Options replaced by the parsed values and an Updater created for their UpdateFiles;
 * otherwise Updater stays null.
 */
using System;
using System.Windows;

namespace TalbeRia.Updater {
    public partial class App : Application {

        #region Private Variables

        private Updater updater;
        public Updater Updater {
            get { return this.updater; }
            private set { this.updater = value; }
        }

        private Options options;
        public Options Options {
            get { return this.options; }
            private set { this.options = value; }
        }

        #endregion

        #region Events

        protected override void OnStartup(StartupEventArgs e) {
            base.OnStartup(e);
            // Options is set before parsing, so it is not null even when parsing fails.
            this.Options = new Options();
            if (CommandLine.Parser.Default.ParseArguments<Options>(e.Args) is CommandLine.Parsed<Options> parsed)
                this.Updater = new Updater((this.Options = parsed.Value).UpdateFiles);
        }

        /// <summary>
        /// This only logs the exception and leaves the event's Handled flag as it was.
        /// </summary>
        private void OnDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e) {
            Logger.Log(e.Exception);
        }

        #endregion

    }

}
