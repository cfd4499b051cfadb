using Infrastructure.Controls;

namespace Modules.Receiver.Views
{
    /// <summary>
    /// The module's test tree.
    /// </summary>
    public class NavigationView : TestTreeView
    {
        static NavigationView view;

        public NavigationView() : base("Receiver Test", ReceiverModule.GetTestItems(), typeof(HomeView))
        {
            view = this;
        }

        protected override void SetFocusItem(int index)
        {
            ReceiverModule.SetFocusItem(index);
        }

        protected override object GetControlHandler()
        {
            return ReceiverModule.GetControlHandler();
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
