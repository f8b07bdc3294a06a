/*
 * Prism module startup that sets the admin flag from the command line, registers the vendor label
 * wizards under string names, and fills the main and configuration-tab regions with views.
 * Initialize runs in a fixed order: the shared ApplicationContext is created and registered first,
 * so views resolved later in the method get that same instance, then the wizards, then the
 * regions. Main-region views are built at once, while configuration tabs are only registered by
 * type, for Prism to create when that region is populated.
 */
using TalbeRia.App.ApplicationModule.Views;
using TalbeRia.Infrastructure;
using TalbeRia.Infrastructure.DataAccess;
using TalbeRia.GenericLabelWizard;
using TalbeRia.GHSWizard;
using TalbeRia.PipeWizard;
using TalbeRia.Shared;
using ViewNames = TalbeRia.Shared.ViewNames;
using TalbeRia.Infrastructure.Views;
using Unity;
using Unity.Lifetime;
using Prism.Modularity;
using Prism.Regions;
using System.Linq;

namespace TalbeRia.App.ApplicationModule
{
    public class ApplicationModule : IModule
    {
        /// <summary>
        /// Region name that the configuration tab views below are registered against; being public,
        /// other code can refer to the same name.
        /// </summary>
        public static readonly string ConfigurationTabsRegion = "ConfigurationTabsRegion";

        readonly IRegionManager regionManager;
        readonly IUnityContainer container;

        public ApplicationModule(IRegionManager regionManager, IUnityContainer container)
        {
            this.regionManager = regionManager;
            this.container = container;
        }
        
        public void Initialize()
        {
            ApplicationContext applicationContext = container.Resolve<ApplicationContext>();
            // Admin mode is on only when some argument equals "-admin" exactly; the event is
            // published here, before the instance is registered, so only subscribers already
            // attached receive it.
            applicationContext.SetAdminMode(Bootstrapper.CommandLineArgs.Any(c => c == "-admin"));
            // Registers the already-configured instance as a container-wide singleton, so later
            // resolutions share its flag instead of getting a fresh object with admin mode off.
            container.RegisterInstance(applicationContext, new ContainerControlledLifetimeManager());

            //Register vendor wizards as label wizards

            // GHS wizard
            container.RegisterType<IxtaVexWizard, GHSWizard.GHSWizard>("ghs_wizard_name", new ContainerControlledLifetimeManager());

            // PIPE wizard
            container.RegisterType<IxtaVexWizard, PipeWizard.PipeWizard>("pipe_wizard_name", new ContainerControlledLifetimeManager());
            container.RegisterType<IxtaVexWizard, PipeWizard.AmmoniaWizard>("ammonia_wizard_name", new ContainerControlledLifetimeManager());

            // GenericLabel wizard
            container.RegisterType<IxtaVexWizard, GenericLabelWizard.GenericLabelWizard>("generic_label_wizard_name", new ContainerControlledLifetimeManager());

            IRegion region = regionManager.Regions[RegionNames.MainRegion];
            region.Add(container.Resolve<GettingStartedView>(), ViewNames.GettingStartedView);
            region.Add(container.Resolve<StartView>(), ViewNames.StartView);
            region.Add(container.Resolve<LabelLibraryView>(), ViewNames.LibraryView);
            region.Add(container.Resolve<CreateLabelView>(), ViewNames.CreateLabelView);
            region.Add(container.Resolve<CreateCustomSupplyView>(), ViewNames.CreateCustomSupplyView);
            region.Add(container.Resolve<WizardsView>(), ViewNames.WizardsView);
            region.Add(container.Resolve<PrintPreviewView>(), ViewNames.PrintPreviewView);
            region.Add(container.Resolve<AppVersionChangeLogView>(), ViewNames.AppVersionChangeLogView);

            regionManager.RegisterViewWithRegion(ConfigurationTabsRegion, typeof(ConfigurationTab_GeneralView));
            regionManager.RegisterViewWithRegion(ConfigurationTabsRegion, typeof(ConfigurationTab_PrintersView));
            regionManager.RegisterViewWithRegion(ConfigurationTabsRegion, typeof(ConfigurationTab_LibraryView));
            regionManager.RegisterViewWithRegion(ConfigurationTabsRegion, typeof(ConfigurationTab_UpdatesView));
            regionManager.RegisterViewWithRegion(ConfigurationTabsRegion, typeof(ConfigurationTab_AboutView));
        }
    }
}
