/*
 * Holds the parsed command line: positional arguments give the list of update files, and an
 * optional named option gives a program to start after a successful update.
 */
using System.Collections.Generic;
using CommandLine;

namespace TalbeRia.Updater {

    public class Options {

        #region Variables & Properties

        private IList<string> updateFiles;
        [Value(0)]
        public IList<string> UpdateFiles {
            get { return this.updateFiles; }
            set { this.updateFiles = value; }
        }

        private string launchApplication;
        [Option(Required = false)]
        public string LaunchApplication {
            get { return this.launchApplication; }
            set { this.launchApplication = value; }
        }

        #endregion
    }
}
