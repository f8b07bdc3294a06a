// Stand-in for Prism's bootstrappers (Prism.Bootstrapper, Prism.Unity.UnityBootstrapper) on
// Unity 5, written from this project's Bootstrapper: Run creates the logger, the module
// catalog (then lets it be filled), the container with the Prism services, the shell and its
// regions, and then initialises the modules.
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

        public DependencyObject Shell { get; protected set; }

        public void Run()
        {
            Run(true);
        }

        /// <summary>
        /// With the default configuration the Prism services are registered in the container.
        /// </summary>
        public abstract void Run(bool runWithDefaultConfiguration);

        protected abstract ILoggerFacade CreateLogger();

        protected virtual IModuleCatalog CreateModuleCatalog()
        {
            return new ModuleCatalog();
        }

        protected virtual void ConfigureModuleCatalog()
        {
        }

        protected abstract DependencyObject CreateShell();

        protected virtual void InitializeShell()
        {
        }

        protected abstract void InitializeModules();
    }
}

namespace Prism.Unity
{
    public abstract class UnityBootstrapper : Bootstrapper
    {
        public IUnityContainer Container { get; protected set; }

        public override void Run(bool runWithDefaultConfiguration)
        {
            Logger = CreateLogger() ?? throw new InvalidOperationException("CreateLogger returned no logger.");
            ModuleCatalog = CreateModuleCatalog();
            ConfigureModuleCatalog();
            Container = CreateContainer();
            ConfigureContainer(runWithDefaultConfiguration);
            Shell = CreateShell();
            if (Shell != null)
            {
                RegionManager.SetRegionManager(Shell, Container.Resolve<IRegionManager>());
                RegionManager.UpdateRegions();
                InitializeShell();
            }

            if (Container.IsRegistered<IModuleManager>())
            {
                InitializeModules();
            }
        }

        protected virtual IUnityContainer CreateContainer()
        {
            return new UnityContainer();
        }

        /// <summary>
        /// Registers the logger, the module catalog and, with the default configuration, one
        /// module manager, region manager and event aggregator for the whole application.
        /// </summary>
        protected virtual void ConfigureContainer(bool runWithDefaultConfiguration)
        {
            Container.RegisterInstance(Logger);
            Container.RegisterInstance(ModuleCatalog);
            if (runWithDefaultConfiguration)
            {
                Container.RegisterType<IModuleManager, ModuleManager>(new ContainerControlledLifetimeManager());
                Container.RegisterType<IRegionManager, RegionManager>(new ContainerControlledLifetimeManager());
                Container.RegisterType<IEventAggregator, EventAggregator>(new ContainerControlledLifetimeManager());
            }
        }

        protected override void InitializeModules()
        {
            Container.Resolve<IModuleManager>().Run();
        }
    }
}
