namespace Infrastructure
{
    using Microsoft.Practices.Prism.Modularity;
    using Microsoft.Practices.Prism.Regions;
    using Microsoft.Practices.Unity;

    /// <summary>
    /// Base of the test modules: keeps the container and the region manager, and on initialisation
    /// registers the module's types, then adds its views.
    /// </summary>
    public abstract class ModuleBase : IModule
    {
        protected ModuleBase(IUnityContainer container, IRegionManager regionManager)
        {
            Container = container;
            RegionManager = regionManager;
        }

        protected IUnityContainer Container { get; private set; }

        protected IRegionManager RegionManager { get; private set; }

        public void Initialize()
        {
            RegisterViewsAndTypes();
            InitializeModule();
        }

        protected virtual void InitializeModule()
        {
        }

        protected virtual void RegisterViewsAndTypes()
        {
        }
    }
}
