/*
 * Prism module that sets up the label editor. On Initialize it registers the persistence store,
 * the icon search service, the timestamp item factory and the persistence service in the Unity
 * container. It then puts the editor view into the main region and attaches toolbar, ribbon,
 * data-source and element-viewer views to their named regions. The static strings name those
 * regions and the navigation parameters going into and out of the editor, so views and navigating
 * code must use these same values.
 */
using TalbeRia.App.EditModule.Views;
using TalbeRia.Infrastructure.Persistance;
using TalbeRia.Infrastructure.Views;
using TalbeRia.Shared;
using Prism.Modularity;
using Prism.Regions;
using Unity;
using Unity.Lifetime;
using TalbeRia.App.EditModule.Models;
using TalbeRia.App.Model;
using NounSharp;

namespace TalbeRia.App.EditModule
{
    public class EditModule : IModule
    {
        private IRegionManager _regionManager;

        private IUnityContainer _container;

        /// <summary>
        /// Region names that the editor's XAML hosts must declare; a view registered under a name
        /// with no matching region is only shown once such a region is created.
        /// </summary>
        public static readonly string ToolBarRegion = "ToolBarContentRegion";
        public static readonly string RibbonRegion = "RibbonRegion";
        public static readonly string DataSourceRegion = "DataSourceRegion";
        public static readonly string SupplyOptionsRegion = "SupplyOptionsRegion";
        public static readonly string DataSourceManagementRegion = "DataSourceManagementRegion";
        public static readonly string ElementViewerRegion = "ElementViewerRegion";
        public static readonly string StaticBarRegion = "StaticBarRegion";

        // Navigation parameters the editor reads when it opens a label.
        public static readonly string Label = NavPayload.LabelTemplate;
        public static readonly string CanExpandLength = "AutoLabelLength";
        public static readonly string IsProtected = "IsProtected";
        public static readonly string InitialView = NavPayload.LabelTemplateSource;

        // Navigation parameters the editor hands to print preview, under the names it reads.
        public static readonly string Copies = "copies";
        public static readonly string HasUnsavedChanges = "openedFromDesigner";
        public static readonly string EditViewModel = "forcedAbortRequest";

        /// <summary>
        /// Screen names the editor reports to the app tracker.
        /// </summary>
        public static class FeatureViewNames
        {
            public static readonly string Edit = "Edit";
        }

        /// <summary>
        /// Both are supplied by the container when Prism creates the module.
        /// </summary>
        public EditModule(IRegionManager regionManager, IUnityContainer container)
        {
            _regionManager = regionManager;
            _container = container;
        }

        public void Initialize()
        {
            // PersistanceService, registered below, gets this store and the factory through its
            // constructor; the container-controlled lifetime gives a single store, factory and
            // service shared by every view that asks for them.
            _container.RegisterInstance<IPersist<ItemTimestamp>>(new RegistryPersist<ItemTimestamp>("2017"), new ContainerControlledLifetimeManager());
            _container.RegisterInstance<INounProjectService>(new NounProjectService("YOUR_NOUN_PROJECT_API_KEY", "YOUR_NOUN_PROJECT_API_SECRET"));
            _container.RegisterType<ITimestampItemFactory, TimestampItemFactory>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IPersistanceService, PersistanceService>(new ContainerControlledLifetimeManager());
            
            // EditView is resolved and added right away under ViewNames.EditView, rather than
            // through view discovery, so it is in the main region as soon as the module
            // initializes and can be navigated to by that name.
            _regionManager.Regions[RegionNames.MainRegion].Add(_container.Resolve<EditView>(), ViewNames.EditView);

            _regionManager.RegisterViewWithRegion(ToolBarRegion, typeof(ToolBarContent));
            _regionManager.RegisterViewWithRegion(StaticBarRegion, typeof(RibbonView_StaticBar));
            // The ribbon tabs share one region and are added to it in the order they are
            // registered here.
            _regionManager.RegisterViewWithRegion(RibbonRegion, typeof(RibbonView_Insert));
            _regionManager.RegisterViewWithRegion(RibbonRegion, typeof(RibbonView_Format));
            _regionManager.RegisterViewWithRegion(RibbonRegion, typeof(RibbonView_Layout));
            _regionManager.RegisterViewWithRegion(RibbonRegion, typeof(RibbonView_View));
            _regionManager.RegisterViewWithRegion(RibbonRegion, typeof(RibbonView_Save));
            _regionManager.RegisterViewWithRegion(RibbonRegion, typeof(RibbonView_Print));
            _regionManager.RegisterViewWithRegion(DataSourceManagementRegion, typeof(DataSourceSelectionView));
            // The data source manager also picks the file for the relink dialog a label raises when it
            // opens, which may come before the data source dialog was ever shown: its one view (and
            // view model) is made now and is the one that dialog shows.
            _container.RegisterType<DataSourceManagementView>(new ContainerControlledLifetimeManager());
            _container.Resolve<DataSourceManagementView>();
            _regionManager.RegisterViewWithRegion(DataSourceRegion, typeof(DataSourceManagementView));
            _regionManager.RegisterViewWithRegion(SupplyOptionsRegion, typeof(TalbeRia.Infrastructure.Views.SupplyOptionsView));
            _regionManager.RegisterViewWithRegion(ElementViewerRegion, typeof(ElementViewer));
        }
    }
}
