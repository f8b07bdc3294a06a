// Stand-in for Prism's bootstrappers (Prism.Bootstrapper, Prism.Unity.UnityBootstrapper) on
// Unity 5, written from this project's Bootstrapper: Run creates the logger, the module
// catalog (then lets it be filled), the container with the Prism services (which also makes
// the view models of ViewModelLocator), the shell and its regions, and then initialises the
// modules.
using System;
using System.Windows;
using Prism.Events;
using Prism.Logging;
using Prism.Modularity;
using Prism.Regions;
using Unity;
using Unity.Lifetime;

namespace Prism
{
    public abstract class Bootstrapper
    {
        public ILoggerFacade Logger { get; protected set; }

        public IModuleCatalog ModuleCatalog { get; protected set; }

        public void Run()
        {
            Run(true);
        }

        /// <summary>
        /// With the default configuration the Prism services are registered in the container.
        /// </summary>
        public abstract void Run(bool runWithDefaultConfiguration);

        protected abstract ILoggerFacade CreateLogger();

        protected virtual void ConfigureModuleCatalog()
        {
        }

        protected abstract DependencyObject CreateShell();

        protected abstract void InitializeModules();
    }
}

namespace Prism.Unity
{
    public abstract class UnityBootstrapper : Bootstrapper
    {
        public IUnityContainer Container { get; protected set; }

        /// <summary>
        /// The logger and the filled module catalog are registered in a new container, with one
        /// module manager, region manager and event aggregator for the whole application when
        /// the default configuration is asked for. The shell gets the region manager, so the
        /// regions declared in it are made, and then the modules are initialised.
        /// </summary>
        public override void Run(bool runWithDefaultConfiguration)
        {
            Logger = CreateLogger() ?? throw new InvalidOperationException("CreateLogger returned no logger.");
            ModuleCatalog = new ModuleCatalog();
            ConfigureModuleCatalog();

            Container = new UnityContainer();
            Prism.Mvvm.ViewModelLocationProvider.SetDefaultViewModelFactory(type => Container.Resolve(type));
            Container.RegisterInstance(Logger);
            Container.RegisterInstance(ModuleCatalog);
            if (runWithDefaultConfiguration)
            {
                Container.RegisterType<IModuleManager, ModuleManager>(new ContainerControlledLifetimeManager());
                Container.RegisterType<IRegionManager, RegionManager>(new ContainerControlledLifetimeManager());
                Container.RegisterType<IEventAggregator, EventAggregator>(new ContainerControlledLifetimeManager());
            }

            var shell = CreateShell();
            if (shell != null)
            {
                RegionManager.SetRegionManager(shell, Container.Resolve<IRegionManager>());
                RegionManager.UpdateRegions();
            }

            if (Container.IsRegistered<IModuleManager>())
            {
                InitializeModules();
            }
        }

        protected override void InitializeModules()
        {
            Container.Resolve<IModuleManager>().Run();
        }
    }
}
