// Stand-in for Prism 4's regions (Microsoft.Practices.Prism.Regions), which no registry serves: a small
// working region manager for the members the tree calls.
namespace Microsoft.Practices.Prism.Regions
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using global::Unity;
    using IUnityContainer = Microsoft.Practices.Unity.IUnityContainer;

    public interface IRegionManager
    {
        IRegionManager RegisterViewWithRegion(string regionName, Type viewType);
        void RequestNavigate(string regionName, Uri source);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RegionMemberLifetimeAttribute : Attribute
    {
        public RegionMemberLifetimeAttribute()
        {
            KeepAlive = true;
        }

        public bool KeepAlive { get; set; }
    }

    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(OnRegionNameChanged));

        /// <summary>
        /// These are static, so every RegionManager instance shares one set of regions; in Prism,
        /// each region manager owns its own Regions collection.
        /// </summary>
        private static readonly Dictionary<string, DependencyObject> hosts = new Dictionary<string, DependencyObject>();
        private static readonly List<KeyValuePair<string, Func<object>>> pending = new List<KeyValuePair<string, Func<object>>>();
        private readonly List<object> kept = new List<object>();
        private readonly IUnityContainer container;

        public RegionManager(IUnityContainer container)
        {
            this.container = container;
        }

        public static void SetRegionName(DependencyObject regionTarget, string regionName)
        {
            regionTarget.SetValue(RegionNameProperty, regionName);
        }

        public static string GetRegionName(DependencyObject regionTarget)
        {
            return (string)regionTarget.GetValue(RegionNameProperty);
        }

        private static void OnRegionNameChanged(DependencyObject host, DependencyPropertyChangedEventArgs e)
        {
            string name = (string)e.NewValue;
            hosts[name] = host;
            foreach (KeyValuePair<string, Func<object>> view in pending.FindAll(p => p.Key == name))
            {
                AddView(host, view.Value());
                pending.Remove(view);
            }
        }

        private static void AddView(DependencyObject host, object view)
        {
            ItemsControl items = host as ItemsControl;
            if (items != null)
                items.Items.Add(view);
            else
                ((ContentControl)host).Content = view;
        }

        public IRegionManager RegisterViewWithRegion(string regionName, Type viewType)
        {
            Func<object> create = () => container.Resolve(viewType);
            DependencyObject host;
            if (hosts.TryGetValue(regionName, out host))
                AddView(host, create());
            else
                pending.Add(new KeyValuePair<string, Func<object>>(regionName, create));
            return this;
        }

        // Shows the view registered under the source's name (see RegisterNavigationType): the view already
        // in the region, or one kept alive from before, or a new one. The view it replaces is kept unless
        // its RegionMemberLifetime says KeepAlive = false.
        public void RequestNavigate(string regionName, Uri source)
        {
            ContentControl host = (ContentControl)hosts[regionName];
            object current = host.Content;
            if (current != null && current.GetType().FullName == source.OriginalString)
                return;
            // Unlike Prism's region navigation, this stub never calls INavigationAware or
            // IConfirmNavigationRequest on the old or new view, and it reports no navigation
            // result.
            object view = kept.Find(v => v.GetType().FullName == source.OriginalString)
                ?? container.Resolve(typeof(object), source.OriginalString);
            kept.Remove(view);
            if (current != null)
            {
                RegionMemberLifetimeAttribute lifetime = (RegionMemberLifetimeAttribute)Attribute.GetCustomAttribute(
                    current.GetType(), typeof(RegionMemberLifetimeAttribute));
                if (lifetime == null || lifetime.KeepAlive)
                    kept.Add(current);
            }
            host.Content = view;
        }
    }
}
