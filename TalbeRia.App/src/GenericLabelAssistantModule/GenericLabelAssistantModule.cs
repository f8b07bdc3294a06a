/*
 * Prism module that, on Initialize, resolves the label assistant view from the Unity container and
 * adds it to the main region under its view name.
 */
using TalbeRia.Shared;
using Unity;
using Prism.Modularity;
using Prism.Regions;

namespace TalbeRia.App.GenericLabelAssistantModule
{
    public class GenericLabelAssistantModule : IModule
    {
        #region Ctor

        private IRegionManager _regionManager;
        private IUnityContainer _container;
        
        public GenericLabelAssistantModule(IRegionManager regionManager, IUnityContainer container)
        {
            this._regionManager = regionManager;
            this._container = container;
        }

        #endregion

        public void Initialize()
        {
            // Resolving through the container lets Unity supply the view's dependencies.
            // MainRegion must already be registered with the region manager before Initialize
            // runs.
            _regionManager.Regions[RegionNames.MainRegion].Add(_container.Resolve<Views.GenericLabelAssistantView>(), ViewNames.GenericLabelAssistantView);
        }
    }
}
