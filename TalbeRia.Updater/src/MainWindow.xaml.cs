/*
 * Starts the update as soon as the window is built. Then, on the UI thread, it logs the outcome,
 * starts the application named in the options if every update succeeded, and shuts the updater
 * down in every case.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace TalbeRia.Updater {
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window {

        public MainWindow() {
            InitializeComponent();

            // Update the software
            Logger.Log("Running updater after app shutdown.");
            // If app.Updater is null, an already completed false task is used instead, so the
            // failure path runs and the app still shuts down.
            var app = Application.Current as App;
            (app.Updater?.InstallUpdates() ?? Task.FromResult(false))
                .ContinueWith((antc) => {

                    // check for error exception
                    if (antc.IsFaulted || !antc.Result) {
                        Logger.Log("Upgrade failed!");
                        // Set only when the task faulted; a plain false result logs just the
                        // failure line.
                        AggregateException exception = antc.Exception;
                        if (exception != null) {
                            Logger.Log(exception);
                        }
                    }
                    else {
                        Logger.Log("Upgrade was successful!");
                        if (!String.IsNullOrEmpty(app.Options.LaunchApplication)) {
                            try {
                                Logger.Log("Attempting to start: " + app.Options.LaunchApplication);
                                Process.Start(new ProcessStartInfo(app.Options.LaunchApplication));
                            }
                            catch (Exception exc) {
                                Logger.Log(exc);
                            }
                        }
                    }

                    Logger.Log("Shutting down update application.");
                    // Reached from both branches, including when starting the application threw.
                    Application.Current.Shutdown();

                }, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
