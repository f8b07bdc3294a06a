/*
 * Prism module setup for the GHS wizard. It opens the bundled SQLite GHS database through
 * IQToolkit and registers the wizard's services in the Unity container as shared single instances.
 * It reads the language list, then places the wizard view in the main region and registers the
 * step views and the substance editor pages with their regions. The order inside Initialize
 * matters, because resolving the repository and the wizard view depends on the registrations made
 * above them.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;

using Prism.Regions;
using Prism.Modularity;
using Unity;
using Unity.Injection;
using Unity.Lifetime;
using Prism.Logging;
using IQToolkit;
using IQToolkit.Data;
using IQToolkit.Data.Common;
using IQToolkit.Data.Mapping;
using IQToolkit.Data.SQLite;

using TalbeRia.Shared;
using TalbeRia.Infrastructure;
using TalbeRia.GHSWizard.DataAccess;
using TalbeRia.GHSWizard.Models;
using TalbeRia.GHSWizard.Services;
using TalbeRia.GHSWizard.Views;

namespace TalbeRia.GHSWizard
{
    public class GhsWizardModule : IModule
    {
        /// <summary>
        /// Relative URI used as a navigation target for the substance editor.
        /// </summary>
        public static readonly Uri EditSubstanceView = new Uri("EditSubstanceView", UriKind.Relative);
        IRegionManager _regionManager = null;
        IUnityContainer _container = null;

        /// <summary>
        /// Region names used within this assembly: one region hosts the wizard steps, the other
        /// hosts the substance editor pages.
        /// </summary>
        internal static string GhsContentRegion = "GhsContentRegion";
        internal static string EditSubstanceRegion = "EditSubstanceRegion";

        public GhsWizardModule(IRegionManager regionManager, IUnityContainer container)
        {
            _regionManager = regionManager;
            _container = container;
        }

        public void Initialize()
        {
            // The provider is built before any registration so that this one object can be
            // registered as an instance below.
            var provider = new GhsDb(CreateGhsDbProvider());

            // ContainerControlledLifetimeManager makes each mapping a singleton within this
            // container, so every resolve returns the same object.
            _container.RegisterType<IxtaVexLinker, LabelLinker>(new ContainerControlledLifetimeManager());
            // The user's own substances are shared by every user of this machine.
            _container.RegisterType < IMyChemicalsManager, MyChemicalsSQLiteManager>(new ContainerControlledLifetimeManager(),
                new InjectionConstructor(typeof(ILoggerFacade), Path.Combine(ApplicationDirectories.AppDataCommon, "MyChemicals.db")));
            // The already built GhsDb is registered as it is, so resolves get this object rather
            // than a newly constructed one.
            _container.RegisterInstance<GhsDb>(provider, new ContainerControlledLifetimeManager());
            _container.RegisterType<IGhsLocalizationProvider, GhsLocalizationProvider>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IGhsRepository, GhsRepository>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IxtaVexService, LabelService>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IWizardNavigationService, WizardNavigationService>(new ContainerControlledLifetimeManager());

            // Resolving here creates the repository singleton early. Wait blocks Initialize until
            // the languages task finishes, and a failure surfaces here as an AggregateException.
            var repo = _container.Resolve<IGhsRepository>();
            repo.GetLanguages().Wait();

            // The view is resolved from the container so its constructor dependencies are
            // injected. It is added directly, so it sits in the main region as soon as the module
            // loads.
            var viewA = _container.Resolve<GhsWizardView>();
            _regionManager.Regions[RegionNames.MainRegion].Add(viewA);

            // RegisterViewWithRegion creates each view and adds it when the named region is
            // created, not now; all five step views share the content region.
            _regionManager.RegisterViewWithRegion(GhsContentRegion, typeof(WizardStep_CASNumber));
            _regionManager.RegisterViewWithRegion(GhsContentRegion, typeof(WizardStep_SubstanceSelect));
            _regionManager.RegisterViewWithRegion(GhsContentRegion, typeof(WizardStep_ConfirmLabelDetails));
            _regionManager.RegisterViewWithRegion(GhsContentRegion, typeof(Views.EditSubstanceView));
            _regionManager.RegisterViewWithRegion(GhsContentRegion, typeof(WizardStep_SupplySelect));

            // The editor pages fill their own region, so they are created only once that region
            // exists.
            _regionManager.RegisterViewWithRegion(EditSubstanceRegion, typeof(EditSubstance_GeneralView));
            _regionManager.RegisterViewWithRegion(EditSubstanceRegion, typeof(EditSubstance_ClassificationView));
            _regionManager.RegisterViewWithRegion(EditSubstanceRegion, typeof(EditSubstance_HazardStatementsView));
            _regionManager.RegisterViewWithRegion(EditSubstanceRegion, typeof(EditSubstance_PrecautionaryStatementsView));
            _regionManager.RegisterViewWithRegion(EditSubstanceRegion, typeof(EditSubstance_SDSView));
        }

        /// <summary>
        /// Builds the IQToolkit provider for GHS.db, kept in a Data folder beside this assembly's
        /// file.
        /// </summary>
        private IEntityProvider CreateGhsDbProvider()
        {
            var assemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string dbDir = Path.Combine(assemblyPath, "Data");
            string filePath = Path.Combine(dbDir, @"GHS.db");
            // The table and column mapping is read from attributes on GhsDb's members.
            IQToolkit.Data.Mapping.AttributeMapping mapping = new IQToolkit.Data.Mapping.AttributeMapping(typeof(GhsDb));
            // Synchronous=Full has SQLite sync to disk at each commit; the inner connection string
            // is quoted so its semicolons stay part of it.
            string connectionString = @"Provider=IQToolkit.Data.SQLite;connection string=""Data Source=" + filePath + @";Version=3;Synchronous=Full""";
            // The result is a SQLite query provider built over that connection string with the
            // default query policy.
            var pr = DbEntityProvider.From(typeof(SQLiteQueryProvider), connectionString, mapping, QueryPolicy.Default);
            return pr;
        }
    }
}
