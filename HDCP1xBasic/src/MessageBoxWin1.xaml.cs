/*
 * Fills a dialog with one clickable label per entry from the core's USB scan list. Hovering turns
 * a label green and leaving turns it gray again. A left click sends that label's list position
 * back to the core as the selected item and closes the dialog with a true result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections;


namespace HDCP1xBasic
{
    /// <summary>
    /// MessageBoxWin1.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MessageBoxWin1 : Window
    {
        //------------------------------
        // Variable
        //------------------------------
        hdcp1xTE_core g_TE_Core = null;

        public MessageBoxWin1(hdcp1xTE_core te_core)
        {
            InitializeComponent();
            
            g_TE_Core = te_core;
            // Without a core no labels are created, so the dialog opens empty.
            if(g_TE_Core != null){
                ArrayList usbDQueList = g_TE_Core.GetUsbScanList();
                // Thickness is a struct, so every label gets its own copy of this one margin
                // value.
                Thickness margin = new Thickness(5, 2, 5, 2);
                for (int loop = 0; loop < usbDQueList.Count; loop++)
                {
                    Label device = new Label();
                    // TabIndex carries the entry's position in the scan list, which the click
                    // handler reports as the selection index.
                    device.TabIndex = loop;
                    device.Margin = margin;
                    device.Background = System.Windows.Media.Brushes.LightGray;
                    device.Content = usbDQueList[loop];

                    device.MouseEnter += new MouseEventHandler(MouseEnterEventHandler);
                    device.MouseLeave += new MouseEventHandler(MouseLeaveEventHandler);
                    device.MouseLeftButtonDown += new MouseButtonEventHandler(MouseButtonDownEventHandler);
                    UsbDUTArea.Children.Add(device);
                }
            }
        }


        private void MouseEnterEventHandler(object sender, MouseEventArgs e)
        {
            ((Label)sender).Background = System.Windows.Media.Brushes.LightGreen;
        }

        private void MouseLeaveEventHandler(object sender, MouseEventArgs e)
        {
            ((Label)sender).Background = System.Windows.Media.Brushes.LightGray;
        }

        private void MouseButtonDownEventHandler(object sender, MouseButtonEventArgs e)
        {
            g_TE_Core.SetSelectedScanItem(((Label)sender).TabIndex);
            // ShowDialog returns this true value to the caller only when a label was clicked.
            this.DialogResult = true;
            this.Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }
    }
}
