/*
 * Runs when the ammonia wizard is loaded: it registers the repository as a container-wide
 * singleton, then builds the wizard view through the container and adds it to the main region
 * under its view name, where navigation finds it.
 */
using Prism.Modularity;
using Prism.Regions;
using Unity;
using Unity.Lifetime;
using TalbeRia.PipeWizard;
using TalbeRia.Shared;
using TalbeRia.PipeWizard.DataAccess;
using TalbeRia.PipeWizard.Views;

namespace TalbeRia.PipeWizard
{
    public class AmmoniaWizardModule : IModule
    {
        private IRegionManager m_RegionManager;
        private IUnityContainer m_Container;

        public AmmoniaWizardModule(IRegionManager regionManager, IUnityContainer container)
        {
            m_RegionManager = regionManager;
            m_Container = container;
        }

        public void Initialize()
        {
            // Registered before the view is resolved, so anything resolved with it shares one
            // repository instance.
            this.m_Container.RegisterType<IAmmoniaPipeRepository, AmmoniaPipeRepository>(new ContainerControlledLifetimeManager());

            // Requires the main region to already exist in the region manager.
            this.m_RegionManager.Regions[RegionNames.MainRegion].Add(
                this.m_Container.Resolve<AmmoniaWizardView>(),
                ViewNames.AmmoniaWizardView);
        }
    }
}
