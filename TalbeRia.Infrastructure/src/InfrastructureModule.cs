/*
 * A Prism module that, on initialization, builds the SQLite-backed library data context and
 * registers it with the application's shared services as container-wide singletons in Unity.
 * Registration order matters. Settings are registered before the printer search and update setup
 * resolve them. The printer settings context is registered before the background printer search
 * writes its result into it. The search completion runs back on the initializing thread's
 * synchronization context, and the update service is registered only when the configured update
 * channel can be found.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using IQToolkit;
using IQToolkit.Data;
using IQToolkit.Data.Common;
using IQToolkit.Data.Mapping;
using TalbeRia.Infrastructure.DataAccess;
using TalbeRia.Infrastructure.DataAccess.DTO;
using TalbeRia.Infrastructure.Library;
using TalbeRia.Infrastructure.Model;
using TalbeRia.Infrastructure.Persistance;
using TalbeRia.Infrastructure.Updates;
using Unity;
using Unity.Injection;
using Unity.Lifetime;
using Unity.Resolution;
using MSINet;
using Prism.Logging;
using Prism.Modularity;
using Prism.Regions;

namespace TalbeRia.Infrastructure
{
    public class InfrastructureModule : IModule
    {
        #region Private Fields

        private readonly IRegionManager _regionManager;
        private readonly IUnityContainer _container;

        #endregion

        #region Constructors

        public InfrastructureModule(IRegionManager regionManager, IUnityContainer container)
        {
            _regionManager = regionManager;
            _container = container;
        }

        #endregion

        #region Public Methods

        public void Initialize()
        {
            ComponentInfo.Current.IsInitialized = true;

            //to assign a custom connect string
            IEntityProvider provider = GetIEntityProvider();

            // The context is built directly and then registered as an instance, so every resolve
            // returns this one object.
            var dbContext = new TalbeRiaDb(provider);

            //register instances
            _container.RegisterType<ApplicationDirectories>(new ContainerControlledLifetimeManager());

            // A single shared instance, because the printer search completion later sets the
            // selected printer on it.
            _container.RegisterInstance<IPrinterSettingsContext>(new PrinterSettingsContext(), new ContainerControlledLifetimeManager());

            _container.RegisterInstance(dbContext, new ContainerControlledLifetimeManager());

            // The custom supplies database is shared by every user of this machine.
            _container.RegisterType<ICustomSuppliesSQLiteManager, CustomSuppliesSQLiteManager>(new ContainerControlledLifetimeManager(),
                new InjectionConstructor(typeof(ILoggerFacade), Path.Combine(ApplicationDirectories.AppDataCommon, "CustomSupplies.db")));

            // This must come before RegisterPrinterSearchService and RegisterUpdateChecker,
            // because both resolve this service to read the saved settings.
            _container.RegisterType<IAppSettingsService, AppSettingsService>(new ContainerControlledLifetimeManager());

            _container.RegisterType<IAppTracker, AppTracker>(new ContainerControlledLifetimeManager());

            _container.RegisterType<IxtaVexManagementService, LabelManagementService>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IxtaVexLibraryService, LabelLibraryService>(new ContainerControlledLifetimeManager());
            RegisterPrinterSearchService();

            _container.RegisterType<ITemplateConvertor, TemplateConvertor>(new ContainerControlledLifetimeManager());

            RegisterUpdateChecker();

            _regionManager.RegisterViewWithRegion("PrinterSettingsRegion", typeof(Views.PrinterSettingsView));
        }

        /// <summary>
        /// Builds an IQToolkit provider over the SQLite library file, using the attribute mappings
        /// declared on TalbeRiaDb.
        /// </summary>
        private IEntityProvider GetIEntityProvider()
        {
            string libPath = System.IO.Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "TalbeRiaLibrary", "Application");
            var db = "TalbeRiaLibrary.v2.db";
            // The database file path is libPath\TalbeRiaLibrary.v2.db beside the executing
            // assembly.
            string connectString = "Data Source=" + libPath + @"\" + db + ";";
            var provider = IQToolkit.Data.DbEntityProvider.From(typeof(IQToolkit.Data.SQLite.SQLiteQueryProvider), connectString, new AttributeMapping(typeof(TalbeRiaDb)), QueryPolicy.Default);
            EntityPolicy policy = new EntityPolicy();
            // Eager-load rules: each SymbolDTO query also loads its Category, and each
            // SupplyOptionDTO query loads its OptionType.
            policy.IncludeWith<SymbolDTO>(p => p.Category);
            policy.IncludeWith<SupplyOptionDTO>(p => p.OptionType);
            provider.Policy = policy;
            return provider;
        }

        private void RegisterUpdateChecker()
        {
            // Each checker is registered under its class name, so both can exist side by side as
            // IUpdateChecker.
            _container.RegisterType<IUpdateChecker, OnLaunchUpdateChecker>(nameof(OnLaunchUpdateChecker), new ContainerControlledLifetimeManager());
            _container.RegisterType<IUpdateChecker, NetworkAvailableUpdateChecker>(nameof(NetworkAvailableUpdateChecker), new ContainerControlledLifetimeManager());

            var settings = _container.Resolve<IAppSettingsService>().GetSettings();

            // A missing channel setting falls back to "production". The name is lower-cased before
            // lookup, so "Beta" and "beta" select the same channel.
            WebUpdateChannel webUpdateChannel = UpdateService.GetUpdateChannel(settings.UpdateChannel?.ToLower() ?? "production");
            // If no channel matches, neither the update persistence nor IUpdateService is
            // registered.
            if (webUpdateChannel != null)
            {
                var talbeRiaApplication = InstalledProduct.EnumerateInstalledProducts().FirstOrDefault(p => p.ProductName == "TalbeRia");

                // Without an installed product, the running program's version counts, as in the
                // updates tab and the change log.
                var products = new[]
                {
                    new Product("TalbeRia", talbeRiaApplication?.Version ?? Assembly.GetEntryAssembly()?.GetName().Version, true),
                    new Product("TalbeRiaLibrary", TalbeRiaLibrary.GetInstalledLibrary()?.Version)
                };

                _container.RegisterInstance<IPersist<Update>>(new RegistryPersist<Update>("Updates"),
                    new ContainerControlledLifetimeManager());

                // The overrides supply constructor arguments named channel and products that the
                // container cannot resolve itself.
                var updateService = _container.Resolve<UpdateService>(
                    new ParameterOverride("channel", webUpdateChannel),
                    new ParameterOverride("products", products));

                // A checker is added only when the settings name one.
                if (settings.UpdateChecker != null)
                {
                    updateService.RegisterUpdateChecker(settings.UpdateChecker);
                }

                _container.RegisterInstance<IUpdateService>(updateService, new ContainerControlledLifetimeManager());
            }
        }

        private void RegisterPrinterSearchService()
        {
            // The concrete type is resolved so that this one object can be registered below as
            // both IPrinterManagementService and ISymbolResolver. The printer search starts before
            // those registrations.
            var printerService = _container.Resolve<PrinterManagementService>();
            SearchForPrinters(printerService);


            _container.RegisterInstance<IPrinterManagementService>(printerService, new ContainerControlledLifetimeManager());
            _container.RegisterInstance<ISymbolResolver>((ISymbolResolver)printerService, new ContainerControlledLifetimeManager());
        }

        private void SearchForPrinters(IPrinterManagementService service)
        {
            // The continuation is scheduled on the synchronization context of the thread calling
            // Initialize. FromCurrentSynchronizationContext throws if that thread has no
            // SynchronizationContext.
            service.CheckForPrinters().ContinueWith(HandleSearchCompletion, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private void HandleSearchCompletion(Task<System.Collections.Generic.IReadOnlyCollection<IxtaVexSuitePrinter>> task)
        {
            var settings = _container.Resolve<IAppSettingsService>().GetSettings();
            var selectedPrinter = settings.SelectedPrinter;
            // The saved printer is matched by full name. If it is not among the printers found, or
            // none were found, SelectedPrinter becomes null.
            var printer = task.Result.FirstOrDefault(c => c.FullName == selectedPrinter);
            _container.Resolve<IPrinterSettingsContext>().SelectedPrinter = printer;
        }

        #endregion
    }
}
