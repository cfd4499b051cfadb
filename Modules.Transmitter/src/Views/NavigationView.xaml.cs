/*
 * Builds a checkbox tree of test items from the static table that TransmitterModule.GetTestItems
 * returns, and keeps each row's check state and pass/fail icon in step with that table. The arrays
 * tvItm, dkpanel, chkbox, img and cntP are indexed in parallel with pModule, so slot i in each
 * refers to the same test item. Selecting a row reports its index to TransmitterModule and writes
 * the item's details into the module's RichTextBox. Checking or unchecking a box pushes the state
 * down to the item's descendants and up to its ancestors, and ancestors with mixed children become
 * indeterminate. Static helpers let worker threads post results and ask yes/no questions through
 * the dispatcher that owns the icons; because chkbox, img and bitmap are static, a newer
 * NavigationView replaces the arrays these helpers use.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using HTMLReportEngine;
using Modules.Transmitter;
using Microsoft.Practices.Prism.Regions;
using System.Windows.Threading;

namespace Modules.Transmitter.Views
{
    public partial class NavigationView : TreeViewItem
    {/// <summary>
     /// Test Structure
     /// </summary>
        static public TestItems[] pModule = TransmitterModule.GetTestItems();
        /// <summary>
        /// TreeViewItem array
        /// </summary>
        TreeViewItem[] tvItm;
        /// <summary>
        /// Dockpanel array
        /// </summary>
        DockPanel[] dkpanel;
        /// <summary>
        /// CheckBox array
        /// </summary>
        static public CheckBox[] chkbox;
        /// <summary>
        /// Image array
        /// </summary>
        static public Image[] img;
        /// <summary>
        /// Uri array
        /// </summary>
        Uri[] uri;
        /// <summary>
        /// result Bitmap array 
        /// </summary>
        static public BitmapImage[] bitmap = null;
        /// <summary>
        /// ContentPresenter array
        /// </summary>
        ContentPresenter[] cntP = null;

        /// <summary>
        /// Constructure
        /// </summary>
        public NavigationView()
        {
            InitializeComponent();
            // When the table is empty, the per-item arrays stay null and the view gets no child
            // rows.
            if (pModule.Length > 0)
            {
                // Each per-item array has exactly one slot per table entry, so any index valid for
                // pModule is valid here.
                tvItm = new TreeViewItem[pModule.Length];
                dkpanel = new DockPanel[pModule.Length];
                chkbox = new CheckBox[pModule.Length];
                img = new Image[pModule.Length];
                cntP = new ContentPresenter[pModule.Length];
                // Three icons are shared by every row: SetResult uses index 0 as the neutral
                // image, 1 for a pass and 2 for a fail. The paths are built from the current
                // working directory, not from the executable's folder.
                uri = new Uri[3];
                bitmap = new BitmapImage[3];
                uri[0] = new Uri(System.Environment.CurrentDirectory + "/Images/orig.png");
                bitmap[0] = new System.Windows.Media.Imaging.BitmapImage(uri[0]);
                uri[1] = new Uri(System.Environment.CurrentDirectory + "/Images/pass.png");
                bitmap[1] = new System.Windows.Media.Imaging.BitmapImage(uri[1]);
                uri[2] = new Uri(System.Environment.CurrentDirectory + "/Images/fail.png");
                bitmap[2] = new System.Windows.Media.Imaging.BitmapImage(uri[2]);

                // pI and ci hold the indices of the latest level-1 and level-2 entries, so parents
                // are found from table order. For example, levels 1, 2, 3, 2 in that order place
                // the level-3 entry under index 1 and both level-2 entries under index 0.
                int pI = 0;
               int ci = 0;
               int ggi=0;
               for (int i = 0; i < pModule.Length; i++)
                {
                    // Only the level nibble picks the case; an ID of 0x0213 masks to 0x0200 and is
                    // built as a level-2 row.
                    switch (pModule[i].ID & 0x0F00)//0x0ZXY, Z is index level
                    {
                        case 0x0100://Level 1
                            {
                                tvItm[i] = new TreeViewItem(); 
                                dkpanel[i] = new DockPanel();
                                chkbox[i] = new CheckBox();
                                // Three-state mode lets the check handlers set a parent's
                                // IsChecked to null when its children are mixed.
                                chkbox[i].IsThreeState = true;
                                // All three events are wired here; HandleChecked and
                                // HandleUnchecked detach and reattach them around their own
                                // changes to IsChecked.
                                chkbox[i].Checked += new RoutedEventHandler(HandleChecked);
                                chkbox[i].Unchecked += new RoutedEventHandler(HandleUnchecked);
                                chkbox[i].Indeterminate += new RoutedEventHandler(HandleThirdState);
                                chkbox[i].BorderBrush = Brushes.LightGray;

                                img[i] = new Image();
                                img[i].Source = bitmap[0];
                                // The header shows the status icon first, then the checkbox, then
                                // the item name.
                                dkpanel[i].Children.Add(img[i]);
                                dkpanel[i].Children.Add(chkbox[i]);
                                cntP[i] = new ContentPresenter();
                                cntP[i].Content = pModule[i].ItemName;
                                dkpanel[i].Children.Add(cntP[i]);

                                tvItm[i].Header = dkpanel[i];
                                tvItm[i].Tag = typeof(Modules.Transmitter.Views.HomeView);
                                tvItm[i].Selected += new RoutedEventHandler(RoutedSelectedEventHandler);
                                tvItm[i].Expanded += new RoutedEventHandler(OnExpanded);
                                pI = i;
                                // Level-1 rows are added directly to this view, which is itself a
                                // TreeViewItem, so they form the top level of the tree.
                                this.AddChild(tvItm[i]);
                                break;
                            }
                        case 0x0200://Level 2
                            {
                                tvItm[i] = new TreeViewItem();
                                dkpanel[i] = new DockPanel();
                                chkbox[i] = new CheckBox();
                                chkbox[i].IsThreeState = true;
                                chkbox[i].Checked += new RoutedEventHandler(HandleChecked);
                                chkbox[i].Unchecked += new RoutedEventHandler(HandleUnchecked);
                                chkbox[i].Indeterminate += new RoutedEventHandler(HandleThirdState);
                                chkbox[i].BorderBrush = Brushes.LightGray;

                                img[i] = new Image();
                                img[i].Source = bitmap[0];
                                dkpanel[i].Children.Add(img[i]);
                                dkpanel[i].Children.Add(chkbox[i]);
                                cntP[i] = new ContentPresenter();
                                cntP[i].Content = pModule[i].ItemName;
                                dkpanel[i].Children.Add(cntP[i]);

                                tvItm[i].Header = dkpanel[i];
                                tvItm[i].Tag = typeof(Modules.Transmitter.Views.HomeView);
                                tvItm[i].Selected += new RoutedEventHandler(RoutedSelectedEventHandler);
                                tvItm[i].Expanded += new RoutedEventHandler(OnExpanded);
                                ci = i;
                                // pI starts at 0, so a level-2 entry that comes before any level-1
                                // entry is attached to slot 0.
                                tvItm[pI].Items.Add(tvItm[i]);
                                break;
                            }
                        case 0x0300://Level 3
                            {
                                tvItm[i] = new TreeViewItem();
                                dkpanel[i] = new DockPanel();
                                chkbox[i] = new CheckBox();
                                chkbox[i].IsThreeState = true;
                                chkbox[i].Checked += new RoutedEventHandler(HandleChecked);
                                chkbox[i].Unchecked += new RoutedEventHandler(HandleUnchecked);
                                chkbox[i].Indeterminate += new RoutedEventHandler(HandleThirdState);
                                chkbox[i].BorderBrush = Brushes.LightGray;

                                img[i] = new Image();
                                img[i].Source = bitmap[0];
                                dkpanel[i].Children.Add(img[i]);
                                dkpanel[i].Children.Add(chkbox[i]);
                                cntP[i] = new ContentPresenter();
                                cntP[i].Content = pModule[i].ItemName;
                                dkpanel[i].Children.Add(cntP[i]);

                                tvItm[i].Header = dkpanel[i];
                                tvItm[i].Tag = typeof(Modules.Transmitter.Views.HomeView);
                                tvItm[i].Selected += new RoutedEventHandler(RoutedSelectedEventHandler);
                                tvItm[i].Expanded += new RoutedEventHandler(OnExpanded);
                                ggi = i;
                                // ci starts at 0, so a level-3 entry that comes before any level-2
                                // entry is attached to slot 0.
                                tvItm[ci].Items.Add(tvItm[i]);
                                break;
                            }
                    }
                }
                // Icons start hidden and appear only after SetResult reports a pass or a fail for
                // that row.
                for (int i = 0; i < pModule.Length; i++)
                {
                    img[i].Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }
        /// <summary>
        /// TvItem Select Method
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void RoutedSelectedEventHandler(object sender, RoutedEventArgs e)
        {
            // The row's index is found by a linear search of tvItm for the sender, and that index
            // is reused to read pModule.
            for (int i = 0; i < pModule.Length; i++)
            {
                if ((sender as TreeViewItem) == tvItm[i])
                {
                    // Selected bubbles up, so ancestor rows run this handler too, with their own
                    // row as sender; only the row whose IsSelected is true acts on it.
                    if ((sender as TreeViewItem).IsSelected)
                    {
                        // Clearing this flag makes the next RootRoutedSelectedEventHandler call
                        // skip the root reset for the same bubbled event and simply set the flag
                        // back.
                        RootSelectEn = false;
                        TransmitterModule.SetFocusItem(i);

                        // If the module's control is not a RichTextBox, the focus change still
                        // happens but no text is written.
                        RichTextBox richText = (TransmitterModule.GetControlHandler() as RichTextBox);
                        if (richText != null)
                        {
                            richText.Document.Blocks.Clear();
                            // An item named A with description B produces the text "Item <A>: B"
                            // followed by a line break.
                            richText.AppendText(string.Format("Item <{0}>: {1}\r\n",pModule[i].ItemName,pModule[i].ItemDesc));
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Treats a Selected event as a root selection only when no row handler has claimed it
        /// first. In that case it reports focus index -1 and shows the title text; otherwise it
        /// only sets RootSelectEn back to true for the next event.
        /// </summary>
        void RootRoutedSelectedEventHandler(object sender, RoutedEventArgs e)
        {
            if (RootSelectEn)
            {
                TransmitterModule.SetFocusItem(-1);
                RichTextBox richText = (TransmitterModule.GetControlHandler() as RichTextBox);
                if (richText != null)
                {
                    richText.Document.Blocks.Clear();
                    richText.AppendText("Transmitter Test");
                }
            }
            else
            {
                RootSelectEn = true;
            }
        }

        /// <summary>
        /// These static flags are shared by every instance and work as one-shot signals. A row
        /// handler clears one, and the matching root handler sets it back, so the row handler must
        /// run before the root handler for the same event.
        /// </summary>
        static private bool RootSelectEn = true;
        static private bool RootExpandEn = true;
        /// <summary>
        /// expanded even
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnExpanded(object sender, RoutedEventArgs e)
        {
            // Unlike the selection handler, this scan has no break, but only the sender's own slot
            // can match; an expanded row clears RootExpandEn so that RootOnExpanded leaves the
            // selection alone for the bubbled event.
            for (int i = 0; i < pModule.Length; i++)
            {
                if ((sender as TreeViewItem) == tvItm[i])
                {
                    if ((sender as TreeViewItem).IsExpanded)
                    {
                        RootExpandEn = false;
                    }
                }
            }
        }

        /// <summary>
        /// Selects the sender only for an expansion that no row has claimed; otherwise it sets
        /// RootExpandEn back to true.
        /// </summary>
        void RootOnExpanded(object sender, RoutedEventArgs e)
        {
            if (RootExpandEn)
            {
                (sender as TreeViewItem).IsSelected = true;
            }
            else
            {
                RootExpandEn = true;
            }
        }

        /// <summary>
        /// Looks up HomeView.StartTestClick by name at any visibility, static or instance, and
        /// invokes it with no target and no arguments. Nothing happens when no method of that name
        /// exists, and a null target works only when the method is static and takes no parameters.
        /// </summary>
        public void RunTest()
        {
            MethodInfo method = typeof(Modules.Transmitter.Views.HomeView).GetMethod("StartTestClick", BindingFlags.NonPublic|BindingFlags.Static|BindingFlags.Instance|BindingFlags.Public);
            if (method != null)
            {
                method.Invoke(null, null);
            }
        }

        /// <summary>
        /// Shows a Yes/No box titled with the item name and returns the button chosen. It uses
        /// img[0]'s dispatcher, so the constructor must have run with a non-empty table, and index
        /// must be valid for pModule.
        /// </summary>
        public static MessageBoxResult ShowInfoDialog(int index, string showinfo)
        {
            MessageBoxResult msgboxret = MessageBoxResult.OK;

            bool bFinished = false;
            // Dispatcher.CurrentDispatcher belongs to the calling thread, so comparing threads
            // tells whether the caller is already on the thread that owns the icons.
            if (img[0].Dispatcher.Thread != Dispatcher.CurrentDispatcher.Thread)
            {
                // BeginInvoke queues the dialog on the UI thread and returns at once; the delegate
                // writes msgboxret and bFinished, which it shares with this method through the
                // closure.
                img[0].Dispatcher.BeginInvoke(new Action(delegate()
                {
                    msgboxret = Xceed.Wpf.Toolkit.MessageBox.Show(showinfo, pModule[index].ItemName, MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                    bFinished = true;
                }));
            }
            else
            {
                msgboxret = Xceed.Wpf.Toolkit.MessageBox.Show(showinfo, pModule[index].ItemName, MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                bFinished = true;
            }
            // The calling thread waits in this loop until the queued delegate has closed the
            // dialog and set bFinished, so the value returned is always the dialog result, never
            // the OK default.
            while (!bFinished)
            {
                //Do nothing
            }
            return msgboxret;
        }

        /// <summary>
        /// Asks the user to confirm the video output for one item. It uses the same dispatch and
        /// wait pattern as ShowInfoDialog and has the same need for img[0] and a valid index.
        /// </summary>
        public static MessageBoxResult ShowCheckVideoDlg(int index)
        {
            MessageBoxResult msgboxret = MessageBoxResult.Yes;
            bool bFinished = false;
            if (img[0].Dispatcher.Thread != Dispatcher.CurrentDispatcher.Thread)
            {
                img[0].Dispatcher.BeginInvoke(new Action(delegate()
                {
                    // An IsOutVideo value of exactly "X" picks the no-video question; any other
                    // value, including null, picks the correct-video question.
                    msgboxret = Xceed.Wpf.Toolkit.MessageBox.Show( pModule[index].IsOutVideo == "X"? "There should be no video output, is it right?" : "Should output correct video, is it right?", pModule[index].ItemName, MessageBoxButton.YesNo, MessageBoxImage.Question);
                    bFinished = true;
                }));
            }
            else
            {
                msgboxret = Xceed.Wpf.Toolkit.MessageBox.Show(pModule[index].IsOutVideo == "X" ? "There should be no video output, is it right?" : "Should output correct video, is it right?", pModule[index].ItemName, MessageBoxButton.YesNo, MessageBoxImage.Question);
                bFinished = true;
            }
            while (!bFinished)
            {
                //Do nothing
            }
            return msgboxret;
        }

        /// <summary>
        /// Set suit Image status
        /// </summary>
        /// <param name="ItmIndx"></param>
        /// <param name="bStatus"></param>
        public static void SetResult(int ItmIndx, bool? bStatus)
        {
            // Maps the result to a row style: true shows the pass icon with a green border, false
            // shows the fail icon with a red border, and null hides the icon, resets it to neutral
            // and restores the gray border. From another thread, Dispatcher.Invoke runs the update
            // synchronously, so the caller continues only after the row has changed.
            if (Thread.CurrentThread != img[ItmIndx].Dispatcher.Thread)
            {
                img[ItmIndx].Dispatcher.Invoke(new Action(delegate()
                {
                    if (ItmIndx < pModule.Length)
                    {
                        if (bStatus == true)
                        {
                            img[ItmIndx].Source = (bitmap[1]);
                            img[ItmIndx].Visibility = System.Windows.Visibility.Visible;
                            chkbox[ItmIndx].BorderBrush = Brushes.Green;
                        }
                        else if (bStatus == false)
                        {
                            img[ItmIndx].Source = (bitmap[2]);
                            img[ItmIndx].Visibility = System.Windows.Visibility.Visible;
                            chkbox[ItmIndx].BorderBrush = Brushes.Red;
                        }
                        else
                        {
                            img[ItmIndx].Visibility = System.Windows.Visibility.Hidden;
                            img[ItmIndx].Source = (bitmap[0]);
                            chkbox[ItmIndx].BorderBrush = Brushes.LightGray;
                        }
                    }
                }));
            }
            else
            {
                // The same three-way mapping runs directly when the caller already owns the icons.
                if (ItmIndx < pModule.Length)
                {
                    if (bStatus == true)
                    {
                        img[ItmIndx].Source = (bitmap[1]);
                        img[ItmIndx].Visibility = System.Windows.Visibility.Visible;
                        chkbox[ItmIndx].BorderBrush = Brushes.Green;
                    }
                    else if (bStatus == false)
                    {
                        img[ItmIndx].Source = (bitmap[2]);
                        img[ItmIndx].Visibility = System.Windows.Visibility.Visible;
                        chkbox[ItmIndx].BorderBrush = Brushes.Red;
                    }
                    else
                    {
                      img[ItmIndx].Visibility = System.Windows.Visibility.Hidden;
                      img[ItmIndx].Source = (bitmap[0]);
                      chkbox[ItmIndx].BorderBrush = Brushes.LightGray;
                    }
                }
            }
        }


        /// <summary>
        /// check box chacked even
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void HandleChecked(object sender, RoutedEventArgs e)
        {
            // Every checkbox loses its three handlers first, so the IsChecked writes below do not
            // call back into these methods; all three are reattached at the end.
            int pl, tvi;
            for (pl = 0; pl < pModule.Length; pl++)
            {
                chkbox[pl].Checked -= HandleChecked;
                chkbox[pl].Unchecked -= HandleUnchecked;
                chkbox[pl].Indeterminate -= HandleThirdState;
            }
            for (pl = 0; pl < pModule.Length; pl++)
            {

                if ((sender as CheckBox) == chkbox[pl])
                {
                    chkbox[pl].IsChecked = true;
                    pModule[pl].IsSelected = true;
                    // The checked row takes keyboard focus before its state spreads through the
                    // tree.
                    tvItm[pl].Focus();
                    // lt holds the level of the node being settled; it moves to an ancestor's
                    // level as the walk climbs.
                    UInt32 lt = (UInt32)(pModule[pl].ID & 0x0F00);
                    bool? b = true;
                    bool bFinis = false;

                    // Each pass pushes the state down from pl and then climbs. If every sibling is
                    // checked, the parent is checked, pl moves to it and another pass starts; a
                    // mixed group ends the walk after marking ancestors indeterminate.
                    while (bFinis == false)
                    {
                        bFinis = true;
                        // Entries after pl that are deeper are its subtree and get checked. A
                        // later same-level sibling that is not fully checked makes b null, and a
                        // shallower entry ends the subtree.
                        for (tvi = pl + 1; tvi < pModule.Length; tvi++)
                        {
                            if (lt < (UInt32)(pModule[tvi].ID & 0x0F00))
                            {
                                chkbox[tvi].IsChecked = true;
                                pModule[tvi].IsSelected = true;
                            }
                            else if (lt == (pModule[tvi].ID & 0x0F00))
                            {
                                if (chkbox[tvi].IsChecked != true)
                                {
                                    b = null;
                                    break;
                                }
                            }
                            else
                                break;
                        }
                        //two branches
                        for (tvi = pl - 1; tvi >= 0; tvi--)
                        {
                            if (lt == (pModule[tvi].ID & 0x0F00))
                            {
                                if (b == null)
                                {
                                    //Do Nothing
                                }
                                else if (chkbox[tvi].IsChecked != true)
                                    b = null;
                            }
                            else if (lt > (pModule[tvi].ID & 0x0F00))
                            {

                                // Once b is null, every earlier ancestor is also set to
                                // indeterminate in this same scan, and siblings at each level are
                                // skipped.
                                if (b == null)
                                {
                                    chkbox[tvi].IsChecked = b;
                                    pModule[tvi].IsSelected = b;
                                    lt = (UInt32)(pModule[tvi].ID & 0x0F00);
                                }
                                else
                                {
                                    // If all siblings are checked, the parent is checked too. In
                                    // the example, checking index 2 when index 3 is already
                                    // checked checks index 1, and the next pass then checks index
                                    // 0.
                                    chkbox[tvi].IsChecked = b;
                                    pModule[tvi].IsSelected = b;
                                    lt = (UInt32)(pModule[tvi].ID & 0x0F00);
                                    pl = tvi;
                                    bFinis = false;
                                    break;
                                }
                            }
                        }
                    }
                    break;
                }
            }
            // Handlers go back on only after the whole tree has been updated.
            for (pl = 0; pl < pModule.Length; pl++)
            {
                chkbox[pl].Checked += HandleChecked;
                chkbox[pl].Unchecked += HandleUnchecked;
                chkbox[pl].Indeterminate += HandleThirdState;
            }
        }
        /// <summary>
        /// check box unchacked even
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void HandleUnchecked(object sender, RoutedEventArgs e)
        {
            // Mirrors HandleChecked with false: handlers are detached, the subtree is cleared, and
            // ancestors become unchecked or indeterminate.
            int pl, tvi;
            for (pl = 0; pl < pModule.Length; pl++)
            {
                chkbox[pl].Checked -= HandleChecked;
                chkbox[pl].Unchecked -= HandleUnchecked;
                chkbox[pl].Indeterminate -= HandleThirdState;
            }
            for (pl = 0; pl < pModule.Length; pl++)
            {

                if ((sender as CheckBox) == chkbox[pl])
                {
                    chkbox[pl].IsChecked = false;
                    pModule[pl].IsSelected = false;
                    tvItm[pl].Focus();
                    UInt32 lt = (UInt32)(pModule[pl].ID & 0x0F00);
                    bool? b = false;
                    bool bFinis = false;

                    while (bFinis == false)
                    {
                        bFinis = true;
                        // Later deeper entries are cleared. A later sibling that is not fully
                        // unchecked, whether checked or indeterminate, makes b null.
                        for (tvi = pl + 1; tvi < pModule.Length; tvi++)
                        {
                            if (lt < (UInt32)(pModule[tvi].ID & 0x0F00))
                            {
                                chkbox[tvi].IsChecked = false;
                                pModule[tvi].IsSelected = false;
                            }
                            else if (lt == (pModule[tvi].ID & 0x0F00))
                            {
                                if (chkbox[tvi].IsChecked != false)
                                {
                                    b = null;
                                    break;
                                }
                            }
                            else
                                break;
                        }
                        //two branches
                        for (tvi = pl - 1; tvi >= 0; tvi--)
                        {
                            if (lt == (pModule[tvi].ID & 0x0F00))
                            {
                                if (b == null)
                                {
                                    //Do Nothing
                                }
                                else if (chkbox[tvi].IsChecked != false)
                                    b = null;
                            }
                            else if (lt > (pModule[tvi].ID & 0x0F00))
                            {

                                // With b null, each shallower entry passed on the way up is set to
                                // indeterminate, the same as in HandleChecked.
                                if (b == null)
                                {
                                    chkbox[tvi].IsChecked = b;
                                    pModule[tvi].IsSelected = b;
                                    lt = (UInt32)(pModule[tvi].ID & 0x0F00);
                                }
                                else
                                {
                                    // When all siblings are unchecked, the parent is cleared and
                                    // the next pass continues from it.
                                    chkbox[tvi].IsChecked = b;
                                    pModule[tvi].IsSelected = b;
                                    lt = (UInt32)(pModule[tvi].ID & 0x0F00);
                                    pl = tvi;
                                    bFinis = false;
                                    break;
                                }
                            }
                        }
                    }
                    break;
                }
            }
            // All three handlers are reattached to every box, the same as at the end of
            // HandleChecked.
            for (pl = 0; pl < pModule.Length; pl++)
            {
                chkbox[pl].Checked += HandleChecked;
                chkbox[pl].Unchecked += HandleUnchecked;
                chkbox[pl].Indeterminate += HandleThirdState;
            }
        }
        /// <summary>
        /// check box null even
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void HandleThirdState(object sender, RoutedEventArgs e)
        {
            // A three-state box that a click moves into the indeterminate state is treated as
            // unchecked, so that box and its subtree are cleared and its ancestors are updated the
            // same way as for an uncheck.
            HandleUnchecked(sender, e);
        }
    }
}
