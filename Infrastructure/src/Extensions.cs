namespace Infrastructure.Extensions
{
    using System;
    using global::Unity;
    using IUnityContainer = Microsoft.Practices.Unity.IUnityContainer;

    public static class UnityContainerExtensions
    {
        // Every module names its view HomeView, so a view is registered for navigation under its full name.
        public static IUnityContainer RegisterNavigationType(this IUnityContainer container, Type type)
        {
            container.RegisterType(typeof(object), type, type.FullName);
            return container;
        }
    }
}
