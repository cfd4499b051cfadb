namespace Samples
{
    using System.Windows;

    /// <summary>
    /// Lets the user pick the product line when the licence grants both.
    /// </summary>
    public partial class ProSelect : Window
    {
        public ProSelect()
        {
            InitializeComponent();
        }

        // 0x40000000: HDCP 2.x products, 0x20000000: HDCP 1.4 products.
        public uint GetSelectedVal()
        {
            return HDCP2x.IsChecked == true ? 0x40000000u : 0x20000000u;
        }

        public bool GetSelectedHDCP23()
        {
            return HDCP23Only.IsChecked == true;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
