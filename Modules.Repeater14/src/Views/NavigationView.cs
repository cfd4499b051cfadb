using Infrastructure.Controls;

namespace Modules.Repeater14.Views
{
    /// <summary>
    /// The module's test tree.
    /// </summary>
    public class NavigationView : TestTreeView
    {
        static NavigationView view;

        public NavigationView() : base("Repeater Test", RepeaterModule14.GetTestItems(), typeof(HomeView))
        {
            view = this;
        }

        protected override void SetFocusItem(int index)
        {
            RepeaterModule14.SetFocusItem(index);
        }

        protected override object GetControlHandler()
        {
            return RepeaterModule14.GetControlHandler();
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
