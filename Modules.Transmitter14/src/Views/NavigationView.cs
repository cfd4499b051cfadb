using Infrastructure.Controls;

namespace Modules.Transmitter14.Views
{
    /// <summary>
    /// The module's test tree.
    /// </summary>
    public class NavigationView : TestTreeView
    {
        static NavigationView view;

        public NavigationView() : base("Transmitter Test", TransmitterModule14.GetTestItems(), typeof(HomeView))
        {
            view = this;
        }

        protected override void SetFocusItem(int index)
        {
            TransmitterModule14.SetFocusItem(index);
        }

        protected override object GetControlHandler()
        {
            return TransmitterModule14.GetControlHandler();
        }

        public void RunTest()
        {
            HomeView.StartTestClick();
        }

        /// <summary>
        /// Set the item's icon: true pass, false fail, null none; bNotJudged shows "Not Judged".
        /// </summary>
        public static void SetResult(int ItmIndx, bool? bStatus, bool bNotJudged)
        {
            view.ShowResult(ItmIndx, bStatus, bNotJudged);
        }
    }
}
