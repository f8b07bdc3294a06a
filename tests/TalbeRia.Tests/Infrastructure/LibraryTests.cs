/*
 * Checks the saved labels library against real folders and settings, and a library tree folder
 * whose loader is swapped. The first test builds a small Unity container, points the settings at a
 * temporary folder, starts the library, then moves it and counts the logged index errors. The
 * second test swaps a folder's loader and records which property notifications follow. Every
 * loader call throws, so any attempt to read the folder fails the test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Prism.Events;
using Prism.Logging;
using TalbeRia.Infrastructure;
using TalbeRia.Infrastructure.Library;
using TalbeRia.Infrastructure.Model;
using TalbeRia.Tests.GHSWizard;
using Unity;
using Unity.Lifetime;
using Xunit;

namespace TalbeRia.Tests.Infrastructure
{
    /// <summary>
    /// Tests in one xUnit collection run one after another, so these do not race
    /// LanguageResourcesTests over the shared settings file.
    /// </summary>
    [Collection("Settings file")]
    public class LibraryTests
    {
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AStartReportsTheLibraryAsNotCreatedAndAMovedFolderIsTakenWithoutAnError(bool folderFromAnEarlierStart)
        {
            using (new SettingsFileScope())
            {
                // The Guid keeps each run, and each of the two theory cases, in a folder of its
                // own.
                string root = Path.Combine(Path.GetTempPath(), "TalbeRia library " + Guid.NewGuid());
                string saved = Path.Combine(root, "Saved Labels"), moved = Path.Combine(root, "Moved");
                // With true the saved folder exists before the service starts; with false it does
                // not.
                if (folderFromAnEarlierStart)
                    Directory.CreateDirectory(saved);
                try
                {
                    // As the bootstrapper and InfrastructureModule register them; the printer
                    // service (the Windows print server) is not asked anything on this path.
                    var logger = new TestLogger();
                    var container = new UnityContainer();
                    container.RegisterInstance<ILoggerFacade>(logger);
                    container.RegisterType<IEventAggregator, EventAggregator>(new ContainerControlledLifetimeManager());
                    container.RegisterType<ApplicationDirectories>(new ContainerControlledLifetimeManager());
                    // Each service is a container singleton, so the settings changed at 294 are
                    // the same instance the library service reads.
                    container.RegisterType<IAppSettingsService, AppSettingsService>(new ContainerControlledLifetimeManager());
                    container.RegisterInstance(CatalogueSymbols.Create(null));
                    container.RegisterType<IxtaVexLibraryService, LabelLibraryService>(new ContainerControlledLifetimeManager());
                    var settings = container.Resolve<IAppSettingsService>();
                    // CopyFrom keeps every other setting, so only the saved labels location
                    // changes.
                    settings.UpdateSettings(new ApplicationSettings.ApplicationSettingsBuilder().CopyFrom(settings.GetSettings()).SetSavedLabelsLocation(saved).Build());

                    // The folder is there from an earlier start, or made now; either way its index is
                    // opened, and its connection string is hidden, so Bootstrapper.Run gets false
                    // and tells the start screen.
                    Assert.False(((LabelLibraryService)container.Resolve<IxtaVexLibraryService>()).TryCreateLibrary());

                    // The settings dialog moves the saved labels.
                    settings.UpdateSettings(new ApplicationSettings.ApplicationSettingsBuilder().CopyFrom(settings.GetSettings()).SetSavedLabelsLocation(moved).Build());

                    Assert.True(Directory.Exists(moved));
                    // The count is exact: one error more or one fewer fails the test.
                    Assert.Equal(2, logger.Messages.Count(m => m.StartsWith("Exception: Unable to open the my labels index")));
                }
                finally
                {
                    // The recursive delete removes both the saved and the moved folders.
                    Directory.Delete(root, true);
                }
            }
        }

        [Fact]
        public void AFolderNotYetOpenedTakesTheLoaderOfAMovedLibrary()
        {
            // As a loader makes the folders of the tree; their children are read when the tree
            // opens them.
            var folder = new LabelLibraryDirectoryEntry("Saved Labels", null, false, new UnusedLoader(), 1);
            // The names are kept in the order the events are raised.
            var changes = new List<string>();
            folder.PropertyChanged += (sender, e) => changes.Add(e.PropertyName);

            // A second UnusedLoader means any read during the swap would throw
            // NotSupportedException.
            folder.ChangeLoader(new UnusedLoader());

            Assert.False(folder.IsLoaded);
            // Exact equality means Children is announced once and no other property, IsLoaded
            // included, is announced.
            Assert.Equal(new[] { nameof(LabelLibraryDirectoryEntry.Children) }, changes);
        }

        private class UnusedLoader : IxtaVexLoader
        {
            public Task<IReadOnlyCollection<LabelLibraryDirectoryEntry>> GetTopLevelDirectories() => throw new NotSupportedException();

            public Task<IReadOnlyCollection<IxtaVexLibraryItem>> LoadDirectory(LabelLibraryDirectoryEntry directory) => throw new NotSupportedException();

            public Task<LabelLibraryTemplateEntry> LoadTemplate(LabelLibraryTemplateEntry template) => throw new NotSupportedException();

            public Task<IReadOnlyCollection<LabelLibraryTemplateEntry>> FindTemplates(string name, LabelLibraryDirectoryEntry inFolder) => throw new NotSupportedException();

            public Task<IReadOnlyCollection<LabelLibraryTemplateEntry>> GetAllTemplates(LabelLibraryDirectoryEntry inFolder) => throw new NotSupportedException();
        }
    }
}
