using Infrastructure.Controls;

namespace Modules.Repeater.Views
{
    /// <summary>
    /// The module's test tree.
    /// </summary>
    public class NavigationView : TestTreeView
    {
        static NavigationView view;

        public NavigationView() : base("Repeater Test", RepeaterModule.GetTestItems(), typeof(HomeView))
        {
            view = this;
        }

        protected override void SetFocusItem(int index)
        {
            RepeaterModule.SetFocusItem(index);
        }

        protected override object GetControlHandler()
        {
            return RepeaterModule.GetControlHandler();
        }

        public void RunTest()
        {
            HomeView.StartTestClick();
        }

        /// <summary>
        /// Set the item's icon: true pass, false fail, null none.
        /// </summary>
        public static void SetResult(int ItmIndx, bool? bStatus)
        {
            view.ShowResult(ItmIndx, bStatus, false);
        }
    }
}
