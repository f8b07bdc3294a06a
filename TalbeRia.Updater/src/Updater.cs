/*
 * Installs update files by running an elevated installer on each in turn, waiting for its exit
 * code, and deleting each file whose install returned zero. InstallUpdates keeps only existing
 * files and awaits InstallUpdate for each in order. ProcessAsync turns a process exit into an
 * awaitable exit code.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace TalbeRia.Updater {

    public class Updater {

        #region Variables & Properties

        private IList<string> updateFiles;

        #endregion

        #region Constructors

        public Updater(IList<string> updateFiles) {
            this.updateFiles = updateFiles;
        }

        #endregion

        #region Async methods

        /// <summary>
        /// Returns false without running anything when the list is null, empty, or names no
        /// existing file; missing files are skipped, not counted as failures.
        /// </summary>
        public async Task<bool> InstallUpdates() {

            Logger.Log("There are " + updateFiles?.Count + " files to update. [" + (updateFiles != null ? String.Join("; ", updateFiles) : "NULL"));
            if (updateFiles == null || updateFiles.Count == 0) {
                Logger.Log("Exiting since there are no update files!");
                return false;
            }

            var filePaths = updateFiles.Where(f => File.Exists(f)).ToArray();
            if (filePaths.Length == 0) {
                Logger.Log("Exiting since none of the update files exist!");
                return false;
            }

            var success = true;
            // A failure does not stop the loop, so later files are still tried; one false makes
            // the whole result false.
            foreach (var updateFile in filePaths) {
                var result = await InstallUpdate(updateFile);
                success = success && result;
            }
            return success;
        }

        private async Task<bool> InstallUpdate(string updateFile) {

            // Zip updates use the TalbeRia subfolder of the temp directory, others the temp
            // directory itself; the %TEMP% text is passed unexpanded in the argument.
            var tempDir = Path.GetExtension(updateFile).EndsWith("zip", StringComparison.InvariantCultureIgnoreCase) ? @"%TEMP%\TalbeRia" : @"%TEMP%";
            var startCommand = String.Format(@"--tempdir ""{0}"" --update {1}", tempDir, String.Join(" ", new string[] { String.Format(@"""{0}""", updateFile) }));
            // The runas verb with shell execute asks Windows to start the installer elevated.
            var psi = new ProcessStartInfo(Environment.ExpandEnvironmentVariables(@"%TEMP%\TalbeRia\TalbeRia.Installer.exe"), startCommand) { Verb = "runas", UseShellExecute = true };
            Logger.Log("Starting installer: " + startCommand);

            var exitCode = -1;
            try {
                // A start failure, such as a declined elevation prompt, throws here and counts as
                // a failed update.
                exitCode = await ProcessAsync(psi);
            }
            catch (Exception e) {
                e.Log();
                return false;
            }
            if (exitCode == 0) {
                Logger.Log("Installation was successful. Deleting the update file.");

                // delete the installed update file; the others are still to be installed
                try {
                    File.Delete(updateFile);
                }
                catch (Exception e) {
                    e.Log();
                }
                return true;
            }
            else {
                Logger.Log("Update failed. Exit Code: " + exitCode);
                return false;
            }
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// The task completes with the exit code when Exited fires, which needs
        /// EnableRaisingEvents; the handler detaches itself and disposes the process.
        /// </summary>
        private static Task<int> ProcessAsync(ProcessStartInfo psi) {
            var tcs = new TaskCompletionSource<int>();

            EventHandler onExited = null;
            onExited = new EventHandler((s, e) => {
                var exitedProcess = s as Process;
                exitedProcess.Exited -= onExited;
                tcs.SetResult(exitedProcess.ExitCode);
                exitedProcess.Dispose();
            });

            var process = new Process() {
                StartInfo = psi
            };
            process.Exited += onExited;
            process.EnableRaisingEvents = true;
            process.Start();

            return tcs.Task;
        }

        #endregion
    }
}
