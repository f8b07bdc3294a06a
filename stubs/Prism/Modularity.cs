// Stand-in for Prism's modules (Prism.Modularity) on Unity 5, written from this project's
// callers: the catalog lists each module by name, type name, initialisation mode and the
// modules it depends on; the manager creates a module through the container and initialises it
// once, after the modules it depends on, when the application starts (WhenAvailable) or when
// LoadModule asks for it (OnDemand).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Unity;

namespace Prism.Modularity
{
    public interface IModule
    {
        void Initialize();
    }

    public enum InitializationMode
    {
        WhenAvailable,
        OnDemand
    }

    public class ModuleInfo
    {
        public ModuleInfo(string name, string type, params string[] dependsOn)
        {
            ModuleName = name;
            ModuleType = type;
            DependsOn = new Collection<string>(dependsOn?.ToList() ?? new List<string>());
        }

        public string ModuleName { get; set; }

        /// <summary>
        /// The assembly-qualified name of the module class.
        /// </summary>
        public string ModuleType { get; set; }

        public Collection<string> DependsOn { get; }

        public InitializationMode InitializationMode { get; set; }
    }

    public interface IModuleCatalog
    {
        IEnumerable<ModuleInfo> Modules { get; }
    }

    public class ModuleCatalog : IModuleCatalog
    {
        private readonly List<ModuleInfo> modules = new List<ModuleInfo>();

        public IEnumerable<ModuleInfo> Modules => modules;

        private void AddModule(ModuleInfo moduleInfo)
        {
            if (modules.Any(m => m.ModuleName == moduleInfo.ModuleName))
            {
                throw new InvalidOperationException($"A module named {moduleInfo.ModuleName} is already in the catalog.");
            }

            modules.Add(moduleInfo);
        }

        public ModuleCatalog AddModule(string moduleName, string moduleType, params string[] dependsOn)
        {
            return AddModule(moduleName, moduleType, InitializationMode.WhenAvailable, dependsOn);
        }

        public ModuleCatalog AddModule(string moduleName, string moduleType, InitializationMode initializationMode, params string[] dependsOn)
        {
            AddModule(new ModuleInfo(moduleName, moduleType, dependsOn) { InitializationMode = initializationMode });
            return this;
        }
    }

    public interface IModuleManager
    {
        /// <summary>
        /// Initialises every WhenAvailable module.
        /// </summary>
        void Run();

        /// <summary>
        /// Initialises the named module and, first, the modules it depends on; a module already
        /// initialised is left as it is.
        /// </summary>
        void LoadModule(string moduleName);
    }

    public class ModuleManager : IModuleManager
    {
        private readonly IModuleCatalog catalog;
        private readonly IUnityContainer container;
        private readonly HashSet<string> initialized = new HashSet<string>();
        private readonly HashSet<string> loading = new HashSet<string>();

        public ModuleManager(IModuleCatalog catalog, IUnityContainer container)
        {
            this.catalog = catalog;
            this.container = container;
        }

        public void Run()
        {
            foreach (var module in catalog.Modules.Where(m => m.InitializationMode == InitializationMode.WhenAvailable).ToList())
            {
                LoadModule(module.ModuleName);
            }
        }

        public void LoadModule(string moduleName)
        {
            if (initialized.Contains(moduleName))
            {
                return;
            }

            var module = catalog.Modules.FirstOrDefault(m => m.ModuleName == moduleName)
                ?? throw new InvalidOperationException($"The module {moduleName} is not in the catalog.");
            if (!loading.Add(moduleName))
            {
                throw new InvalidOperationException($"The module {moduleName} depends on itself through its dependencies.");
            }

            try
            {
                foreach (var dependency in module.DependsOn)
                {
                    LoadModule(dependency);
                }

                var type = Type.GetType(module.ModuleType, true);
                var instance = (IModule)container.Resolve(type);
                instance.Initialize();
                initialized.Add(moduleName);
            }
            finally
            {
                loading.Remove(moduleName);
            }
        }
    }
}
