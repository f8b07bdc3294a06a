using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using IQToolkit.Data;
using IQToolkit.Data.Common;
using IQToolkit.Data.Mapping;
using IQToolkit.Data.SQLite;
using Prism.Events;
using Prism.Logging;
using Prism.Regions;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.GHSWizard.DataAccess;
using TalbeRia.GHSWizard.Services;
using TalbeRia.Infrastructure;
using TalbeRia.Infrastructure.DataAccess;
using TalbeRia.Infrastructure.DataAccess.DTO;
using TalbeRia.Infrastructure.Model;
using TalbeRia.Tests.Controls;
using TalbeRia.Tests.Infrastructure;
using Unity;
using Unity.Injection;
using Unity.Lifetime;

namespace TalbeRia.Tests.GHSWizard
{
    /// <summary>
    /// The services of the GHS wizard, registered as GhsWizardModule.Initialize registers them,
    /// on the Infrastructure services it takes from InfrastructureModule. Initialize itself also
    /// adds the wizard's views, which need WPF, so its registrations are made here; GHS.db is
    /// opened as it opens it and My Chemicals lives in a folder of its own.
    /// </summary>
    internal sealed class GhsWizardTestContainer : IDisposable
    {
        private readonly string folder;
        private readonly bool ownsFolder;

        public GhsWizardTestContainer()
            : this(GhsDbPath)
        {
        }

        /// <summary>Another start of the wizard on the same My Chemicals (nothing cached).</summary>
        public GhsWizardTestContainer(GhsWizardTestContainer earlier)
            : this(earlier.ghsDbPath, earlier.folder)
        {
        }

        public GhsWizardTestContainer(string ghsDbPath)
            : this(ghsDbPath, Path.Combine(Path.GetTempPath(), "ghs-tests-" + Guid.NewGuid().ToString("N")))
        {
            ownsFolder = true;
        }

        private readonly string ghsDbPath;

        private GhsWizardTestContainer(string ghsDbPath, string folder)
        {
            this.ghsDbPath = ghsDbPath;
            this.folder = folder;
            // The repository hands its change events to the caller's synchronization context.
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            // The folder exists: on creating it MyChemicalsSQLiteManager sets a Windows access rule.
            Directory.CreateDirectory(Path.GetDirectoryName(MyChemicalsPath));

            var container = new UnityContainer();
            Container = container;
            container.RegisterInstance<ILoggerFacade>(new TestLogger());
            container.RegisterInstance<IEventAggregator>(new EventAggregator());
            container.RegisterInstance<IRegionManager>(new RegionManager(container));
            container.RegisterInstance(container as IUnityContainer);

            // Infrastructure (InfrastructureModule): the catalogue and the label service.
            var libraryPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TalbeRiaLibrary", "Application", "TalbeRiaLibrary.v2.db");
            var library = DbEntityProvider.From(typeof(SQLiteQueryProvider), "Data Source=" + libraryPath + ";", new AttributeMapping(typeof(TalbeRiaDb)), QueryPolicy.Default);
            var policy = new EntityPolicy();
            policy.IncludeWith<SymbolDTO>(p => p.Category);
            policy.IncludeWith<SupplyOptionDTO>(p => p.OptionType);
            library.Policy = policy;
            var catalogue = new TalbeRiaDb(library);
            container.RegisterInstance(catalogue, new ContainerControlledLifetimeManager());
            container.RegisterInstance(CatalogueSymbols.Create(catalogue));

            // The GHS wizard (GhsWizardModule.Initialize).
            var connectionString = @"Provider=IQToolkit.Data.SQLite;connection string=""Data Source=" + ghsDbPath + @";Version=3;Synchronous=Full""";
            var provider = new GhsDb(DbEntityProvider.From(typeof(SQLiteQueryProvider), connectionString, new AttributeMapping(typeof(GhsDb)), QueryPolicy.Default));
            container.RegisterType<IxtaVexLinker, LabelLinker>(new ContainerControlledLifetimeManager());
            container.RegisterType<IMyChemicalsManager, MyChemicalsSQLiteManager>(new ContainerControlledLifetimeManager(),
                new InjectionConstructor(typeof(ILoggerFacade), MyChemicalsPath));
            container.RegisterInstance<GhsDb>(provider, new ContainerControlledLifetimeManager());
            container.RegisterType<IGhsLocalizationProvider, GhsLocalizationProvider>(new ContainerControlledLifetimeManager());
            container.RegisterType<IGhsRepository, GhsRepository>(new ContainerControlledLifetimeManager());
            container.RegisterType<IxtaVexService, LabelService>(new ContainerControlledLifetimeManager());
            // The steps' navigation, recorded (the real one names the step views).
            container.RegisterInstance<IWizardNavigationService>(Navigation);

            Repository = container.Resolve<IGhsRepository>();
            Repository.GetLanguages().Wait();
        }

        public static string GhsDbPath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "GHS.db");

        public IUnityContainer Container { get; }

        public IGhsRepository Repository { get; }

        public RecordedNavigation Navigation { get; } = new RecordedNavigation();

        public string MyChemicalsPath => Path.Combine(folder, "MyChemicals", "MyChemicals.db");

        public T Resolve<T>() => Container.Resolve<T>();

        public void Dispose()
        {
            Container.Dispose();
            System.Data.SQLite.SQLiteConnection.ClearAllPools();
            if (!ownsFolder)
                return;
            try
            {
                Directory.Delete(folder, true);
            }
            catch (IOException)
            {
            }
        }
    }

    /// <summary>
    /// The parameters each step hands to the next one, and where the wizard is resumed.
    /// </summary>
    internal sealed class RecordedNavigation : IWizardNavigationService
    {
        public List<NavigationParameters> Next { get; } = new List<NavigationParameters>();

        public List<string> Resumed { get; } = new List<string>();

        public IReadOnlyCollection<WizardStep> Steps => new WizardStep[0];

        public WizardStep CurrentStep => null;

        public WizardStep FindStep(Uri view) => null;

        public void GoToCurrentStep(NavigationParameters parameters) => Resumed.Add(nameof(GoToCurrentStep));

        public void GoToStep(WizardStep step, NavigationParameters parameters) { }

        public void GoToFirstStep(NavigationParameters parameters) => Resumed.Add(nameof(GoToFirstStep));

        public void GoToNextStep(NavigationParameters parameters)
        {
            lock (Next)
                Next.Add(parameters);
        }

        public void GoToLastStep(NavigationParameters parameters) { }

        public bool GoBack() => false;
    }
}
