/*
 * Tests the app's start path and its ApplicationModule screens against a Unity container that
 * CreateContainer builds; other test classes reuse that container too. Tests that change settings
 * run inside a SettingsFileScope and share the "Settings file" xUnit collection, so they never run
 * in parallel with one another. Navigation tests add plain objects to the main region under view
 * names and let Prism route to them. Tests that touch the user's folders save the files first with
 * FileScope and put them back afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Prism.Events;
using Prism.Logging;
using Prism.Regions;
using TalbeRia.App;
using TalbeRia.App.ApplicationModule;
using TalbeRia.App.ApplicationModule.ViewModels;
using TalbeRia.Infrastructure;
using TalbeRia.Infrastructure.Model;
using TalbeRia.Shared;
using TalbeRia.Tests.Infrastructure;
using Unity;
using Unity.Lifetime;
using Xunit;

namespace TalbeRia.Tests.App
{
    /// <summary>
    /// The app's start path and its ApplicationModule screens, with the services registered as
    /// the bootstrapper and InfrastructureModule register them, below the views (a view model
    /// stands in the main region for its view).
    /// </summary>
    [Collection("Settings file")]
    public class AppTests
    {
        /// <summary>A screen of the main region that keeps how it was navigated to.</summary>
        private class Screen : INavigationAware
        {
            /// <summary>
            /// The context of the last navigation that reached this screen; it stays null until the
            /// screen is navigated to.
            /// </summary>
            public NavigationContext Arrived { get; private set; }

            /// <summary>
            /// Recording the context lets a test read the navigation parameters that were handed on
            /// to this screen.
            /// </summary>
            public void OnNavigatedTo(NavigationContext navigationContext) => Arrived = navigationContext;

            /// <summary>
            /// Returning true makes this instance the target of any navigation to its view name.
            /// </summary>
            public bool IsNavigationTarget(NavigationContext navigationContext) => true;

            public void OnNavigatedFrom(NavigationContext navigationContext)
            {
            }
        }

        /// <summary>
        /// Every service is registered with ContainerControlledLifetimeManager, so each is a
        /// singleton for the container. A settings service resolved by a test is then the same
        /// instance a resolved view model writes to.
        /// </summary>
        internal static IUnityContainer CreateContainer()
        {
            var container = new UnityContainer();
            container.RegisterInstance<ILoggerFacade>(new TestLogger());
            container.RegisterType<IEventAggregator, EventAggregator>(new ContainerControlledLifetimeManager());
            container.RegisterType<IRegionManager, RegionManager>(new ContainerControlledLifetimeManager());
            container.RegisterType<ApplicationDirectories>(new ContainerControlledLifetimeManager());
            container.RegisterType<IAppSettingsService, AppSettingsService>(new ContainerControlledLifetimeManager());
            container.RegisterType<IAppTracker, AppTracker>(new ContainerControlledLifetimeManager());
            // RequestNavigate and region.Add need a region of this name to exist, and a new
            // RegionManager starts with none.
            container.Resolve<IRegionManager>().Regions.Add(new Region { Name = RegionNames.MainRegion });
            return container;
        }

        [Fact]
        public void TheChangeLogShowsTheLatestReleaseOfTheEmbeddedNotesAndTheRunningVersion()
        {
            // Resolving the view model lets Unity supply its constructor arguments from the
            // registrations above.
            var changeLog = CreateContainer().Resolve<AppVersionChangeLogViewModel>();

            // No product is installed through Windows Installer here, so the assembly's version
            // shows: the build gives it the version of the release the notes mark latest.
            Assert.Equal(typeof(AppVersionChangeLogViewModel).Assembly.GetName().Version, changeLog.ApplicationVersion);
            // The release notes are read from the same embedded resource the view model uses.
            var notes = XElement.Load(typeof(AppVersionChangeLogViewModel).Assembly.GetManifestResourceStream("TalbeRia.App.Resources.ReleaseNotes.xml"));
            // The (bool?) cast gives null for a release without a "latest" attribute, so such
            // releases are skipped. Single throws unless exactly one release is marked.
            var latest = Version.Parse(notes.Elements("release").Single(r => (bool?)r.Attribute("latest") == true).Attribute("version").Value);
            // Version.Parse leaves missing parts at -1, while the assembly version has 0 there.
            // For example, "3.1" parses to Build -1 and Revision -1, and the Max calls turn it
            // into 3.1.0.0.
            Assert.Equal(new Version(latest.Major, latest.Minor, Math.Max(latest.Build, 0), Math.Max(latest.Revision, 0)), changeLog.ApplicationVersion);
            Assert.StartsWith("- Design labels", changeLog.VersionChangeLog);
        }

        [Fact]
        public void TheWelcomeScreenStoresDontShowAndCarriesTheStartErrorOnToTheStartView()
        {
            using (new SettingsFileScope())
            {
                var container = CreateContainer();
                var region = container.Resolve<IRegionManager>().Regions[RegionNames.MainRegion];
                var welcome = container.Resolve<GettingStartedViewModel>();
                // The start view is a Screen, so the test can see which parameters arrive there.
                var start = new Screen();
                region.Add(welcome, ViewNames.GettingStartedView);
                region.Add(start, ViewNames.StartView);
                // The exception travels as the start error in the navigation parameters.
                var error = new FileNotFoundException("File path argument 'x.label' does not exist.");

                // The welcome view model receives the error here and must keep it until it
                // navigates on to the start view.
                container.Resolve<IRegionManager>().RequestNavigate(RegionNames.MainRegion, ViewNames.GettingStartedView,
                    new NavigationParameters { { NavPayload.NotificationException, error } });
                var settings = container.Resolve<IAppSettingsService>();
                // DontShow is set to the current ShowWelcomeScreen value, so the stored setting
                // has to flip. If ShowWelcomeScreen was true, DontShow becomes true and false must
                // be stored.
                welcome.DontShow = settings.GetSettings().ShowWelcomeScreen;

                Assert.Equal(!welcome.DontShow, settings.GetSettings().ShowWelcomeScreen);
                welcome.NavigateToStartCommand.Execute(null);
                // Assert.Same requires the very exception instance passed in, not just an equal
                // one.
                Assert.Same(error, start.Arrived.Parameters[NavPayload.NotificationException]);
            }
        }

        [Fact]
        public void RelocatingTheSavedLabelsMovesTheLabelsAndHandsTheNewFolderToTheSettings()
        {
            using (new SettingsFileScope())
            {
                // A Guid in the folder name keeps each run apart, and the finally block deletes
                // the whole tree.
                string root = Path.Combine(Path.GetTempPath(), "TalbeRia relocation " + Guid.NewGuid());
                string oldFolder = Path.Combine(root, "old"), newFolder = Path.Combine(root, "new");
                Directory.CreateDirectory(Path.Combine(oldFolder, "Pipes"));
                Directory.CreateDirectory(newFolder);
                File.WriteAllText(Path.Combine(oldFolder, "Pipes", "water.label"), "water");
                File.WriteAllText(Path.Combine(oldFolder, "gas.label"), "old gas");
                // The new folder already holds a gas.label, so the move meets a name clash.
                File.WriteAllText(Path.Combine(newFolder, "gas.label"), "new gas");
                try
                {
                    var container = CreateContainer();
                    var settings = container.Resolve<IAppSettingsService>();
                    // The builder copies the current settings and changes only the saved-labels
                    // location, so the tab starts from the old folder.
                    settings.UpdateSettings(new ApplicationSettings.ApplicationSettingsBuilder().CopyFrom(settings.GetSettings()).SetSavedLabelsLocation(oldFolder).Build());
                    var tab = container.Resolve<ConfigurationTab_LibraryViewModel>();
                    // The request is built from the stored settings as the settings dialog builds
                    // it, and the tab reads its starting values from it.
                    var request = (ApplicationSettingsInteractionRequest)new ApplicationSettingsInteractionRequest.ApplicationSettingsInteractionRequestBuilder("TalbeRia").CopyFrom(settings.GetSettings()).Build();
                    tab.ConfigureFromRequest(request);
                    var dialogs = new List<FileDialogInteractionRequest.FileDialogType>();
                    // The handler plays the folder dialog. It records the dialog type, confirms,
                    // gives the new folder and calls the callback so the tab goes on with the
                    // move.
                    tab.SelectFolderRequest.Raised += (sender, e) =>
                    {
                        var folderRequest = (FileDialogInteractionRequest)e.Context;
                        dialogs.Add(folderRequest.DialogType);
                        folderRequest.Confirmed = true;
                        folderRequest.Filename = newFolder;
                        e.Callback();
                    };

                    tab.RelocateSavedLabels.Execute(null);
                    // StoreUserChanges is what writes the chosen folder back into the request;
                    // without it SavedLabelsLocation would keep the old folder.
                    tab.StoreUserChanges(request);

                    // Assert.Single returns the only element, so this checks that exactly one
                    // dialog was raised and that it was a directory picker.
                    Assert.Equal(FileDialogInteractionRequest.FileDialogType.DirectorySelect, Assert.Single(dialogs));
                    Assert.Equal(newFolder, request.SavedLabelsLocation);
                    Assert.Equal("water", File.ReadAllText(Path.Combine(newFolder, "Pipes", "water.label")));
                    Assert.False(File.Exists(Path.Combine(oldFolder, "Pipes", "water.label")));
                    // A label already in the new folder is kept; the old one stays behind.
                    Assert.Equal("new gas", File.ReadAllText(Path.Combine(newFolder, "gas.label")));
                    Assert.Equal("old gas", File.ReadAllText(Path.Combine(oldFolder, "gas.label")));
                }
                finally
                {
                    Directory.Delete(root, true);
                }
            }
        }

        [Fact]
        public void MigrationMovesTheOldIndexAndHttpLogAndRemovesTheEmptyOldLogsFolder()
        {
            // The old index and logs folder lie under DefaultMyLabels. The new index goes to the
            // roaming app data and the HTTP log to the common app data.
            string oldIndex = Path.Combine(ApplicationDirectories.DefaultMyLabels, Constants.ApplicationIndexFileName);
            string oldLogs = Path.Combine(ApplicationDirectories.DefaultMyLabels, Constants.DirectoryMyLogsName);
            string oldHttpLog = Path.Combine(oldLogs, Constants.HttpLogFileName);
            string newIndex = Path.Combine(ApplicationDirectories.AppDataRoaming, Constants.ApplicationIndexFileName);
            string newHttpLog = Path.Combine(ApplicationDirectories.AppDataCommon, Constants.HttpLogFileName);
            // The test records which folders already existed, so it removes only what it created
            // itself.
            bool hadMyLabels = Directory.Exists(ApplicationDirectories.DefaultMyLabels), hadLogs = Directory.Exists(oldLogs);
            // FileScope saves and deletes all four files first, so Migration starts with nothing
            // at the new places. Disposing the scope puts the user's files back.
            using (new FileScope(oldIndex, oldHttpLog, newIndex, newHttpLog))
            {
                // CreateDirectory also creates DefaultMyLabels if it is missing, which is why
                // hadMyLabels is checked at the end.
                Directory.CreateDirectory(oldLogs);
                File.WriteAllText(oldIndex, "index");
                File.WriteAllText(oldHttpLog, "log");

                Migration.Run();

                Assert.Equal("index", File.ReadAllText(newIndex));
                Assert.Equal("log", File.ReadAllText(newHttpLog));
                Assert.False(File.Exists(oldIndex));
                // Removal is only expected for a logs folder this test created; a folder that was
                // already there may hold other files.
                if (!hadLogs)
                    Assert.False(Directory.Exists(oldLogs));

                // An index already at the new place wins over an old one, which is removed.
                File.WriteAllText(oldIndex, "older index");
                // The second run meets an old index and a newer one already in place.
                Migration.Run();
                Assert.Equal("index", File.ReadAllText(newIndex));
                Assert.False(File.Exists(oldIndex));
            }

            // DefaultMyLabels is deleted only when this test created it and nothing else has been
            // written there since.
            if (!hadMyLabels && Directory.GetFileSystemEntries(ApplicationDirectories.DefaultMyLabels).Length == 0)
                Directory.Delete(ApplicationDirectories.DefaultMyLabels);
        }

        /// <summary>Puts back (or removes) the files a test writes in the user's folders.</summary>
        private sealed class FileScope : IDisposable
        {
            /// <summary>
            /// Maps each path to its bytes from before the test, or to null when no file was there.
            /// </summary>
            private readonly Dictionary<string, byte[]> saved = new Dictionary<string, byte[]>();

            public FileScope(params string[] paths)
            {
                foreach (var path in paths)
                {
                    saved[path] = File.Exists(path) ? File.ReadAllBytes(path) : null;
                    File.Delete(path);
                }
            }

            /// <summary>
            /// Saved contents are written back, and files the test created where none existed are
            /// deleted.
            /// </summary>
            public void Dispose()
            {
                foreach (var file in saved)
                {
                    if (file.Value != null)
                        File.WriteAllBytes(file.Key, file.Value);
                    else
                        File.Delete(file.Key);
                }
            }
        }
    }
}
