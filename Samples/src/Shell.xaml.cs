namespace Samples
{
    using System;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using Infrastructure;
    using Microsoft.Practices.Prism.Regions;

    /// <summary>
    /// The main window: the modules' test trees, the selected module's HomeView, the Start button and
    /// the two log windows (sink side, source side).
    /// </summary>
    public partial class Shell : Window
    {
        private readonly IRegionManager regionManager;

        public Shell(IRegionManager regionManager)
        {
            this.regionManager = regionManager;
            InitializeComponent();
        }

        // A tree item's Tag is its module's HomeView type; the HomeView gets the Start button and the log windows.
        private void NavigationTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeViewItem item = e.NewValue as TreeViewItem;
            Type viewType = item == null ? null : item.Tag as Type;
            if (viewType == null)
                return;
            regionManager.RequestNavigate(RegionNames.MainRegion, new Uri(viewType.FullName, UriKind.Relative));
            Type homeView = MainContent.Content.GetType();
            homeView.GetMethod("SetStartButtonHandler", BindingFlags.Public | BindingFlags.Static).Invoke(null, new object[] { StartButton });
            homeView.GetMethod("SetLogHandler", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { LogWin, LogExWin });
        }

        // Start runs the checked items of the module whose tree holds the selection.
        private void StartButton_Click(object sender, RoutedEventArgs e)
        {
            DependencyObject item = NavigationTree.SelectedItem as DependencyObject;
            if (item == null)
                return;
            while (!NavigationTree.Items.Contains(item))
                item = LogicalTreeHelper.GetParent(item);
            item.GetType().GetMethod("RunTest").Invoke(item, null);
        }
    }
}
