/*
 * Drives Prism startup over a Unity container and then picks the first screen. base.Run calls
 * CreateLogger, ConfigureModuleCatalog, CreateShell and InitializeModules. Run then applies the
 * saved display language and publishes AppStartedEvent. If a command-line argument remains after
 * filtering, the first one goes to OpenFileFromShell; otherwise the start view opens. Only the
 * infrastructure module loads at startup, and the other modules are loaded just before navigating
 * to their views. The logger exists before the container can inject into it, so InitializeModules
 * builds it up afterwards.
 */
namespace TalbeRia.App
{
    using TalbeRia.App.ApplicationModule;
    using TalbeRia.App.EditModule;
    using TalbeRia.App.GenericLabelAssistantModule;
    using TalbeRia.Controls.Diagrams;
    using TalbeRia.Core.Diagrams.Base;
    using TalbeRia.GHSWizard;
    using TalbeRia.Infrastructure;
    using TalbeRia.Infrastructure.Events;
    using TalbeRia.Infrastructure.Model;
    using TalbeRia.PipeWizard;
    using TalbeRia.Shared;
    using ViewNames = TalbeRia.Shared.ViewNames;
    using Unity;
    using Unity.Lifetime;
    using Prism.Events;
    using Prism.Logging;
    using Prism.Modularity;
    using Prism.Regions;
    using Prism.Unity;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;

    public class Bootstrapper : UnityBootstrapper
    {
        public static Version Windows8Version = new Version(6, 2);

        /// <summary>
        /// Skip(1) drops the executable path that GetCommandLineArgs puts first, and the arguments
        /// are re-read on every access.
        /// </summary>
        public static IEnumerable<string> CommandLineArgs => Environment.GetCommandLineArgs().Skip(1);

        public Bootstrapper()
        {
        }

        /// <summary>
        /// Resolves the settings service from the container, so it can only run after base.Run has
        /// built it. A null or empty DisplayLanguage leaves the culture unchanged, and an unknown
        /// culture name makes the CultureInfo constructor throw. Only the UI culture changes, so
        /// number and date formatting stay as they were.
        /// </summary>
        public void ApplyLanguage()
        {
            IAppSettingsService applicationSettingsService = Container.Resolve<IAppSettingsService>();
            IApplicationSettings applicationSettings = applicationSettingsService.GetSettings();

            if (!string.IsNullOrEmpty(applicationSettings.DisplayLanguage))
            {
                // change language
                CultureInfo language = new CultureInfo(applicationSettings.DisplayLanguage);
                Thread.CurrentThread.CurrentUICulture = language;
            }
        }

        public override void Run(bool runWithDefaultConfiguration)
        {
            base.Run(runWithDefaultConfiguration);

            // set language:
            ApplyLanguage();

            IEventAggregator aggregator = Container.Resolve<IEventAggregator>();
            aggregator.GetEvent<AppStartedEvent>().Publish(EventArgs.Empty);

            // Check for command line params
            string[] args = CommandLineArgs.Where(a => !a.StartsWith(Constants.WindowsCommandLineStart)).ToArray();

            var regionManager = Container.Resolve<IRegionManager>();
            var moduleManager = Container.Resolve<IModuleManager>();
            var libraryService = Container.Resolve<IxtaVexLibraryService>() as LabelLibraryService;
            var navigationParams = new NavigationParameters();

            // This notification travels only in navigationParams to OpenStartView; the
            // command-line branch builds its own parameters and does not carry it.
            if (!libraryService.TryCreateLibrary())
            {
                navigationParams.Add(NavPayload.NotificationException, new ApplicationException("Unable to create local templates library folder!"));
            }

            if (args.Any())
            {
                OpenFileFromShell(args.First(), this.Container, regionManager, moduleManager);
                // Returns without opening the start view, because OpenFileFromShell opens either
                // the editor or the start view itself, possibly later from a task continuation.
                return;
            }

            OpenStartView(regionManager, moduleManager, this.Container, navigationParams);
        }

        protected override DependencyObject CreateShell()
        {
            return this.Container.Resolve<Shell>();
        }

        protected override ILoggerFacade CreateLogger()
        {
            string[] args = CommandLineArgs.ToArray();
            // Verbose logging is chosen when any raw argument equals
            // Constants.LoggerVerboseIndicator. The unfiltered list is then logged; for example,
            // the arguments x and y give "Commandline args (2): x; y".
            Log4NetLogger logger = new Log4NetLogger(args.Any(c => c == Constants.LoggerVerboseIndicator));
            logger.Log($"Commandline args ({args.Length}): {String.Join("; ", args)}", Category.Info, Priority.None);

            return logger;
        }

        protected override void ConfigureModuleCatalog()
        {
            // Only InfrastructureModule keeps the default initialization mode, so
            // base.InitializeModules loads it at startup. Every other module is OnDemand, depends
            // on it, and is loaded by a later LoadModule call, as in OpenStartView,
            // OpenFileFromShell and the wizards.
            ModuleCatalog moduleCatalog = (ModuleCatalog)ModuleCatalog;
            moduleCatalog.AddModule(ModuleNames.InfrastructureModule, typeof(InfrastructureModule).AssemblyQualifiedName);
            moduleCatalog.AddModule(ModuleNames.ApplicationModule, typeof(ApplicationModule.ApplicationModule).AssemblyQualifiedName, InitializationMode.OnDemand, ModuleNames.InfrastructureModule);
            moduleCatalog.AddModule(ModuleNames.EditModule, typeof(EditModule.EditModule).AssemblyQualifiedName, InitializationMode.OnDemand, ModuleNames.InfrastructureModule);
            moduleCatalog.AddModule(ModuleNames.GhsWizardModule, typeof(GhsWizardModule).AssemblyQualifiedName, InitializationMode.OnDemand, ModuleNames.InfrastructureModule);
            moduleCatalog.AddModule(ModuleNames.PipeWizardModule, typeof(PipeWizardModule).AssemblyQualifiedName, InitializationMode.OnDemand, ModuleNames.InfrastructureModule);
            moduleCatalog.AddModule(ModuleNames.AmmoniaWizardModule, typeof(AmmoniaWizardModule).AssemblyQualifiedName, InitializationMode.OnDemand, ModuleNames.InfrastructureModule);
            moduleCatalog.AddModule(ModuleNames.GenericLabelAssistantModule, typeof(GenericLabelAssistantModule.GenericLabelAssistantModule).AssemblyQualifiedName, InitializationMode.OnDemand, ModuleNames.InfrastructureModule);
        }

        protected override void InitializeModules()
        {
            base.InitializeModules();

            // These registrations run after base.InitializeModules, so they are not yet in place
            // while startup modules initialize. ContainerControlledLifetimeManager makes each of
            // them a single shared instance.
            this.Container.RegisterType<IDiagramItemFactory, TelerikVisualsDiagramItemFactory>(new ContainerControlledLifetimeManager());
            this.Container.RegisterType<ISymbolFactory, SymbolFactory>(new ContainerControlledLifetimeManager());
            // One context for the shell, built before ApplicationModule loads, and for every view.
            this.Container.RegisterType<ApplicationContext>(new ContainerControlledLifetimeManager());

            // BuildUp fills the logger's [Dependency] setters, which reads the current settings,
            // subscribes to settings updates and repoints the log file.
            this.Container.BuildUp(Logger as Log4NetLogger);
        }

        private void OpenFileFromShell(string filePath, IUnityContainer container, IRegionManager regionManager, IModuleManager moduleManager)
        {
            var navigationParams = new NavigationParameters();
            Task<IxtaVexTemplate> loadFileTask = null;
            Exception fileLoadException = null;

            // The checks run in order and stop at the first failure: a missing file, then an
            // extension not in TemplateFileInfo.AllowedExtensions (compared ignoring case, with
            // the leading dot that GetExtension returns), then the load call itself.
            if (!File.Exists(filePath))
            {
                var message = $"File path argument '{filePath}' does not exist.";
                fileLoadException = new FileNotFoundException(message, filePath);
                Logger.Log(message, Category.Warn, Priority.None);
            }
            else if (!TemplateFileInfo.AllowedExtensions.Contains(Path.GetExtension(filePath), StringComparer.InvariantCultureIgnoreCase))
            {
                var message = $"File path argument '{filePath}' has an unsupported file type.";
                fileLoadException = new InvalidOperationException(message);
                Logger.Log(message, Category.Warn, Priority.None);
            }
            else
            {
                var fileService = container.Resolve<IxtaVexManagementService>();
                try
                {
                    // Only synchronous failures are caught here; a fault inside the returned task
                    // is handled in the continuation.
                    loadFileTask = fileService.LoadFromFile(filePath);
                }
                catch (Exception ex)
                {
                    var message = $"LabelManagementService failed to load file '{filePath}' passed in the command line.";
                    fileLoadException = new FileLoadException(message, ex);
                    Logger.Log(message + Environment.NewLine + ex.ToString(), Category.Warn, Priority.Medium);
                }
            }

            if (fileLoadException != null)
            {
                // Any early failure still reaches the start view, with this exception under
                // NavPayload.NotificationException.
                navigationParams.Add(NavPayload.NotificationException, fileLoadException);
            }

            if (loadFileTask != null)
            {
                // EditModule is loaded first, so it is initialized before the continuation
                // navigates to EditView.
                moduleManager.LoadModule(ModuleNames.EditModule);
                loadFileTask.ContinueWith(
                    (antc) =>
                    {
                        // A cancelled task has no Exception, so its FileLoadException gets a null
                        // inner exception.
                        if (antc.IsFaulted || antc.IsCanceled)
                        {
                            var message = $"LabelManagementService failed to load file '{filePath}' passed in the command line.";
                            Logger.Log(message + Environment.NewLine + antc.Exception, Category.Warn, Priority.Medium);
                            navigationParams.Add(NavPayload.NotificationException, new FileLoadException(message, antc.Exception));
                            OpenStartView(regionManager, moduleManager, container, navigationParams);
                            return;
                        }

                        navigationParams.Add(NavPayload.LabelTemplate, antc.Result);
                        navigationParams.Add(NavPayload.LabelTemplateSource, OpenLabelSource.CommandLine);
                        OpenView(regionManager, RegionNames.MainRegion, ViewNames.EditView, navigationParams);
                    },
                    TaskScheduler.FromCurrentSynchronizationContext());
            }
            else
            {
                // Reached whenever no load task exists, which includes every early failure above.
                OpenStartView(regionManager, moduleManager, container, navigationParams);
            }
        }

        private static void OpenStartView(IRegionManager regionManager, IModuleManager moduleManager, IUnityContainer container, NavigationParameters navigationParams)
        {
            // ApplicationModule is loaded first, so it is initialized before either start view is
            // requested.
            moduleManager.LoadModule(ModuleNames.ApplicationModule);

            // The saved ShowWelcomeScreen setting picks GettingStartedView when true and StartView
            // otherwise, and both get the same parameters.
            bool showWelcomeScreen = container.Resolve<IAppSettingsService>().GetSettings().ShowWelcomeScreen;
            if (showWelcomeScreen)
            {
                OpenView(regionManager, RegionNames.MainRegion, ViewNames.GettingStartedView, navigationParams);
            }
            else
            {
                OpenView(regionManager, RegionNames.MainRegion, ViewNames.StartView, navigationParams);
            }
        }

        private static void OpenView(IRegionManager regionManager, string regionName, string viewName, NavigationParameters parameters)
        {
            // The main window is shown here rather than at startup, so a file opened from the
            // command line appears only after its load task completes.
            Application.Current.MainWindow.Show();
            regionManager.RequestNavigate(regionName, viewName, parameters);
        }
    }
}
