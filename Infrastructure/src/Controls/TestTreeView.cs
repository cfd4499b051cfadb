using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Infrastructure.Controls
{
    /// <summary>
    /// A test item of a module's tree.
    /// </summary>
    public interface ITestItem
    {
        bool? IsSelected { get; set; }
        int ID { get; }
        string ItemName { get; }
        string ItemDesc { get; }
    }

    /// <summary>
    /// The root of a module's test tree (as Modules.Transmitter's NavigationView): the test items
    /// with tri-state check boxes and result icons. Each module's NavigationView derives from it.
    /// </summary>
    public abstract class TestTreeView : TreeViewItem
    {
        /// <summary>
        /// Test Structure
        /// </summary>
        ITestItem[] pModule;
        TreeViewItem[] tvItm;
        CheckBox[] chkbox;
        Image[] img;
        /// <summary>
        /// result Bitmap array: 0 neutral (also Not Judged), 1 pass, 2 fail
        /// </summary>
        BitmapImage[] bitmap = null;
        string rootText;

        protected TestTreeView(string rootText, ITestItem[] items, Type homeView)
        {
            // The whole tree is built from the flat array. Parents must come before their
            // children, because each item is attached to the most recent item one level up.
            this.rootText = rootText;
            pModule = items;
            Header = rootText;
            Tag = homeView;
            Selected += RootRoutedSelectedEventHandler;
            Expanded += RootOnExpanded;
            if (pModule.Length > 0)
            {
                tvItm = new TreeViewItem[pModule.Length];
                chkbox = new CheckBox[pModule.Length];
                img = new Image[pModule.Length];
                bitmap = new BitmapImage[3];
                bitmap[0] = new BitmapImage(new Uri(System.Environment.CurrentDirectory + "/Images/orig.png"));
                bitmap[1] = new BitmapImage(new Uri(System.Environment.CurrentDirectory + "/Images/pass.png"));
                bitmap[2] = new BitmapImage(new Uri(System.Environment.CurrentDirectory + "/Images/fail.png"));

                // pI holds the index of the latest level 1 item and ci the latest level 2 item.
                int pI = 0;
                int ci = 0;
                for (int i = 0; i < pModule.Length; i++)
                {
                    // Each entry's header is a DockPanel holding the result icon, the three-state
                    // checkbox and the item name, in that order.
                    tvItm[i] = new TreeViewItem();
                    DockPanel dkpanel = new DockPanel();
                    chkbox[i] = new CheckBox();
                    chkbox[i].IsThreeState = true;
                    chkbox[i].Checked += new RoutedEventHandler(HandleChecked);
                    chkbox[i].Unchecked += new RoutedEventHandler(HandleUnchecked);
                    chkbox[i].Indeterminate += new RoutedEventHandler(HandleThirdState);
                    chkbox[i].BorderBrush = Brushes.LightGray;

                    img[i] = new Image();
                    img[i].Source = bitmap[0];
                    // Icons stay hidden until ShowResult reports a result for the item.
                    img[i].Visibility = System.Windows.Visibility.Hidden;
                    dkpanel.Children.Add(img[i]);
                    dkpanel.Children.Add(chkbox[i]);
                    dkpanel.Children.Add(new ContentPresenter() { Content = pModule[i].ItemName });

                    tvItm[i].Header = dkpanel;
                    // The Tag records the view type that is tied to this item.
                    tvItm[i].Tag = homeView;
                    tvItm[i].Selected += new RoutedEventHandler(RoutedSelectedEventHandler);
                    tvItm[i].Expanded += new RoutedEventHandler(OnExpanded);

                    switch (pModule[i].ID & 0x0F00)//0x0ZXY, Z is index level
                    {
                        case 0x0100://Level 1
                            pI = i;
                            this.AddChild(tvItm[i]);
                            break;
                        case 0x0200://Level 2
                            ci = i;
                            tvItm[pI].Items.Add(tvItm[i]);
                            break;
                        case 0x0300://Level 3
                            tvItm[ci].Items.Add(tvItm[i]);
                            break;
                    }
                }
            }
        }

        void RoutedSelectedEventHandler(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < pModule.Length; i++)
            {
                if ((sender as TreeViewItem) == tvItm[i])
                {
                    if ((sender as TreeViewItem).IsSelected)
                    {
                        // Selected bubbles up to the root; this keeps the root handler from
                        // replacing the item's description.
                        RootSelectEn = false;
                        SetFocusItem(i);

                        RichTextBox richText = (GetControlHandler() as RichTextBox);
                        if (richText != null)
                        {
                            richText.Document.Blocks.Clear();
                            richText.AppendText(string.Format("Item <{0}>: {1}\r\n", pModule[i].ItemName, pModule[i].ItemDesc));
                        }
                    }
                    break;
                }
            }
        }

        void RootRoutedSelectedEventHandler(object sender, RoutedEventArgs e)
        {
            if (RootSelectEn)
            {
                // -1 tells the module that the root, not a test item, has focus.
                SetFocusItem(-1);
                RichTextBox richText = (GetControlHandler() as RichTextBox);
                if (richText != null)
                {
                    richText.Document.Blocks.Clear();
                    richText.AppendText(rootText);
                }
            }
            else
            {
                RootSelectEn = true;
            }
        }

        private bool RootSelectEn = true;
        private bool RootExpandEn = true;

        void OnExpanded(object sender, RoutedEventArgs e)
        {
            // Expanded also bubbles to the root; this keeps RootOnExpanded from selecting the root.
            if ((sender as TreeViewItem).IsExpanded)
            {
                RootExpandEn = false;
            }
        }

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

        protected abstract void SetFocusItem(int index);

        protected abstract object GetControlHandler();

        /// <summary>
        /// Set the item's icon: true pass (green), false fail (red), null none (light gray);
        /// bNotJudged shows the neutral icon with an orange border.
        /// </summary>
        public void ShowResult(int ItmIndx, bool? bStatus, bool bNotJudged)
        {
            Action set = delegate()
            {
                if (ItmIndx < pModule.Length)
                {
                    if (bNotJudged)
                    {
                        img[ItmIndx].Source = (bitmap[0]);
                        img[ItmIndx].Visibility = System.Windows.Visibility.Visible;
                        chkbox[ItmIndx].BorderBrush = Brushes.Orange;
                    }
                    else if (bStatus == true)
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
            };
            // Invoke is synchronous, so the icon has already changed when ShowResult returns to a
            // worker thread.
            if (Thread.CurrentThread != img[ItmIndx].Dispatcher.Thread)
                img[ItmIndx].Dispatcher.Invoke(set);
            else
                set();
        }

        public void HandleChecked(object sender, RoutedEventArgs e)
        {
            SetChecked(sender, true);
        }

        public void HandleUnchecked(object sender, RoutedEventArgs e)
        {
            SetChecked(sender, false);
        }

        /// <summary>
        /// A three-state CheckBox moves from checked to indeterminate on a user click, so that
        /// click clears the item.
        /// </summary>
        public void HandleThirdState(object sender, RoutedEventArgs e)
        {
            HandleUnchecked(sender, e);
        }

        /// <summary>
        /// Sets the box and its subtree to bValue, then each parent to bValue when all its children
        /// hold it, or to indeterminate otherwise. The handlers are detached meanwhile, so the
        /// programmatic changes start no nested cascades.
        /// </summary>
        void SetChecked(object sender, bool bValue)
        {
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
                    chkbox[pl].IsChecked = bValue;
                    pModule[pl].IsSelected = bValue;
                    tvItm[pl].Focus();
                    UInt32 lt = (UInt32)(pModule[pl].ID & 0x0F00);
                    bool? b = bValue;
                    bool bFinis = false;

                    while (bFinis == false)
                    {
                        bFinis = true;
                        // Deeper items that follow are the subtree and take its state; a same-level
                        // sibling with another state makes the parent mixed.
                        for (tvi = pl + 1; tvi < pModule.Length; tvi++)
                        {
                            if (lt < (UInt32)(pModule[tvi].ID & 0x0F00))
                            {
                                chkbox[tvi].IsChecked = bValue;
                                pModule[tvi].IsSelected = bValue;
                            }
                            else if (lt == (pModule[tvi].ID & 0x0F00))
                            {
                                if (chkbox[tvi].IsChecked != bValue)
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
                                if (b != null && chkbox[tvi].IsChecked != bValue)
                                    b = null;
                            }
                            else if (lt > (pModule[tvi].ID & 0x0F00))
                            {
                                chkbox[tvi].IsChecked = b;
                                pModule[tvi].IsSelected = b;
                                lt = (UInt32)(pModule[tvi].ID & 0x0F00);
                                // A mixed state goes up to every ancestor in this pass; otherwise
                                // the next pass checks the parent's later siblings and its parent.
                                if (b != null)
                                {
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
            for (pl = 0; pl < pModule.Length; pl++)
            {
                chkbox[pl].Checked += HandleChecked;
                chkbox[pl].Unchecked += HandleUnchecked;
                chkbox[pl].Indeterminate += HandleThirdState;
            }
        }
    }
}
