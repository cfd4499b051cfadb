// Stand-in for Prism 4's modularity and Unity bootstrapper (Microsoft.Practices.Prism.Modularity,
// Microsoft.Practices.Prism.UnityExtensions), which no registry serves: the module catalogue with
// IModule initialisation, and UnityBootstrapper.Run.
namespace Microsoft.Practices.Prism.Modularity
{
    using System;
    using System.Collections.Generic;

    public interface IModule
    {
        void Initialize();
    }

    public class ModuleCatalog
    {
        public ModuleCatalog()
        {
            Modules = new List<Type>();
        }

        public List<Type> Modules { get; private set; }

        public ModuleCatalog AddModule(Type moduleType)
        {
            Modules.Add(moduleType);
            return this;
        }
    }
}

namespace Microsoft.Practices.Prism.UnityExtensions
{
    using System;
    using System.Windows;
    using Microsoft.Practices.Prism.Modularity;
    using Microsoft.Practices.Prism.Regions;
    using global::Unity;
    using IUnityContainer = Microsoft.Practices.Unity.IUnityContainer;

    public abstract class UnityBootstrapper
    {
        protected IUnityContainer Container { get; private set; }

        protected ModuleCatalog ModuleCatalog { get; private set; }

        protected DependencyObject Shell { get; set; }

        protected abstract DependencyObject CreateShell();

        protected virtual void InitializeShell()
        {
        }

        protected virtual void ConfigureModuleCatalog()
        {
        }

        public void Run()
        {
            Container = new Microsoft.Practices.Unity.UnityContainer();
            Container.RegisterInstance<IRegionManager>(new RegionManager(Container));
            ModuleCatalog = new ModuleCatalog();
            ConfigureModuleCatalog();
            Shell = CreateShell();
            if (Shell != null)
                InitializeShell();
            // Modules are resolved and initialized in the order they were added; Prism's module
            // manager also orders them by their declared dependencies and honours on-demand
            // initialization, which this stub skips.
            foreach (Type moduleType in ModuleCatalog.Modules)
                ((IModule)Container.Resolve(moduleType)).Initialize();
        }
    }
}
