using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;
using IQToolkit;
using Prism.Regions;
using TalbeRia.GHSWizard;
using TalbeRia.GHSWizard.DataAccess;
using TalbeRia.GHSWizard.ViewModels;
using TalbeRia.Infrastructure;
using TalbeRia.Tests.Infrastructure;
using Unity;
using Unity.Lifetime;
using Xunit;
using RegionNames = TalbeRia.Shared.RegionNames;

namespace TalbeRia.Tests.GHSWizard
{
    /// <summary>
    /// The wizard as the program starts it: ApplicationModule's wizard entry loads the module on
    /// demand and navigates the main region to GhsWizardView. The view itself needs WPF.
    /// </summary>
    [Collection("Settings file")]
    public class GhsWizardStartTests
    {
        /// <summary>A screen of the main region that keeps how it was navigated to.</summary>
        private sealed class Screen : INavigationAware
        {
            public NavigationContext Arrived { get; private set; }

            public void OnNavigatedTo(NavigationContext navigationContext) => Arrived = navigationContext;

            public bool IsNavigationTarget(NavigationContext navigationContext) => true;

            public void OnNavigatedFrom(NavigationContext navigationContext)
            {
            }
        }

        [Fact]
        public void LoadingTheModuleOpensTheShippedGhsDb()
        {
            // Initialize opens GHS.db through CreateGhsDbProvider and waits for its languages.
            // Initialize itself names the wizard's view, which Mono cannot compile, so its first
            // step is taken here.
            var create = typeof(GhsWizardModule).GetMethod("CreateGhsDbProvider", BindingFlags.NonPublic | BindingFlags.Instance);
            var provider = (IEntityProvider)create.Invoke(new GhsWizardModule(null, null), null);

            Assert.Contains(new GhsDb(provider).Languages.ToArray(), l => l.Code == "EN");
        }

        [Fact]
        public void TheControlsDefaultStylesAreWhereWpfLooksForThem()
        {
            // ThemeInfo sends WPF to themes/generic.baml of this assembly for the templates of
            // CasEditor and CollectionViewItemSwitcher.
            var assembly = typeof(GhsWizardModule).Assembly;
            var names = new List<string>();
            using (var reader = new ResourceReader(assembly.GetManifestResourceStream("TalbeRia.GHSWizard.g.resources")))
            {
                var entry = reader.GetEnumerator();
                while (entry.MoveNext())
                    names.Add((string)entry.Key);
            }

            Assert.Contains("themes/generic.baml", names);
        }

        [Fact]
        public void BackFromThePrintPreviewResumesTheWizardAtItsCurrentStep()
        {
            using (new SettingsFileScope())
            using (var ghs = new GhsWizardTestContainer())
            {
                ghs.Container.RegisterType<IAppSettingsService, AppSettingsService>(new ContainerControlledLifetimeManager());
                ghs.Container.RegisterType<IAppTracker, AppTracker>(new ContainerControlledLifetimeManager());
                var regions = ghs.Resolve<IRegionManager>();
                var main = new Region { Name = RegionNames.MainRegion };
                regions.Regions.Add(main);
                // GhsWizardView stands in the region by its view model, the print preview by a
                // screen.
                main.Add(ghs.Resolve<GhsWizardStartViewModel>(), ViewNames.GhsWizardView.OriginalString);
                var preview = new Screen();
                main.Add(preview, "PrintPreview");

                regions.RequestNavigate(RegionNames.MainRegion, ViewNames.GhsWizardView);
                regions.RequestNavigate(RegionNames.MainRegion, "PrintPreview");
                preview.Arrived.NavigationService.Journal.GoBack();

                Assert.Equal(new[] { "GoToFirstStep", "GoToCurrentStep" }, ghs.Navigation.Resumed);
            }
        }
    }
}
