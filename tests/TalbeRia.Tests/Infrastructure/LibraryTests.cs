using System;
using System.IO;
using System.Linq;
using Prism.Events;
using Prism.Logging;
using TalbeRia.Infrastructure;
using TalbeRia.Infrastructure.Model;
using TalbeRia.Tests.GHSWizard;
using Unity;
using Unity.Lifetime;
using Xunit;

namespace TalbeRia.Tests.Infrastructure
{
    [Collection("Settings file")]
    public class LibraryTests
    {
        [Fact]
        public void ASecondStartReportsTheLibraryAsNotCreatedAndAMovedFolderIsTakenWithoutAnError()
        {
            using (new SettingsFileScope())
            {
                string root = Path.Combine(Path.GetTempPath(), "TalbeRia library " + Guid.NewGuid());
                string saved = Path.Combine(root, "Saved Labels"), moved = Path.Combine(root, "Moved");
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
                    container.RegisterType<IAppSettingsService, AppSettingsService>(new ContainerControlledLifetimeManager());
                    container.RegisterInstance(CatalogueSymbols.Create(null));
                    container.RegisterType<IxtaVexLibraryService, LabelLibraryService>(new ContainerControlledLifetimeManager());
                    var settings = container.Resolve<IAppSettingsService>();
                    settings.UpdateSettings(new ApplicationSettings.ApplicationSettingsBuilder().CopyFrom(settings.GetSettings()).SetSavedLabelsLocation(saved).Build());

                    // The folder is there from the first start; its index's connection string is
                    // hidden, so Bootstrapper.Run gets false and tells the start screen.
                    Assert.False(((LabelLibraryService)container.Resolve<IxtaVexLibraryService>()).TryCreateLibrary());

                    // The settings dialog moves the saved labels.
                    settings.UpdateSettings(new ApplicationSettings.ApplicationSettingsBuilder().CopyFrom(settings.GetSettings()).SetSavedLabelsLocation(moved).Build());

                    Assert.True(Directory.Exists(moved));
                    Assert.Equal(2, logger.Messages.Count(m => m.StartsWith("Exception: Unable to open the my labels index")));
                }
                finally
                {
                    Directory.Delete(root, true);
                }
            }
        }
    }
}
