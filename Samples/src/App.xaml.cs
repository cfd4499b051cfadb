/*
 * Checks the attached boards before the WPF shell starts and records the licensed option bits for
 * them. At startup it looks up device names in four slots, reads a register from each pair of
 * boards and checks that they match. It builds a serial number from the readings and validates a
 * license against it. When two specific bits are set, it asks the user for a selection that
 * narrows the bits, then stores the result under the current user's registry before running the
 * bootstrapper.
 */
namespace Samples
{
	using System;
	using System.Windows;
	using System.Windows.Threading;
    using System.Runtime.InteropServices;
    using Microsoft.Win32;

	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application
	{
		/// <summary>
		/// Held in a field for the whole run, so the named mutex stays owned while the application
		/// is open.
		/// </summary>
		private System.Threading.Mutex hMutex = null;

        /// <summary>
        /// Native entry points: get the name of the device in an indexed slot, get a handle from
        /// that name, and read a register into data.
        /// </summary>
        [DllImport("pertx", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int pertXGetDeviceName(int index, ref string name);
        [DllImport("pertx", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int pertXGetDeviceHandle(string DevName);
        [DllImport("pertx", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int pertXwRegReadSD(int handle, int addr, ref int data);

        protected override void OnStartup(StartupEventArgs e)
		{
            bool isNew = true;
            // If another process already owns this mutex name, startup still continues once the
            // warning is closed.
            hMutex = new System.Threading.Mutex(true, "HDCP2.2.exe", out isNew);
            if (!isNew)
            {
                MessageBox.Show("HDCP2.3 Application is running!", "Warning");
            }

            // The 256-character buffer equals an empty string only if the native call replaces it,
            // so startup stops unless slot 0 returns a name.
            string str0 = new string('\0', 256);
            pertXGetDeviceName(0, ref str0);
            if (str0 == "")
            {
                MessageBox.Show("No SL-8800 Device found!", "Warning");
                System.Environment.Exit(0);
            }

            string str1 = new string('\0', 256);
            pertXGetDeviceName(1, ref str1);
            string str2 = new string('\0', 256);
            pertXGetDeviceName(2, ref str2);
            string str3 = new string('\0', 256);
            pertXGetDeviceName(3, ref str3);

            int b0 = 0;
            int b1 = 0;
            int b2 = 0;
            int b3 = 0;

            if ((str0 != "") && (str1 != ""))
            {
                pertXwRegReadSD(pertXGetDeviceHandle(str0), 0x8800, ref b0);
                pertXwRegReadSD(pertXGetDeviceHandle(str1), 0x8800, ref b1);
                // A zero reading on either board passes this check; only two non-zero readings
                // that differ stop startup.
                if ((b0 != b1) && (b0 != 0) && (b1 != 0))
                {
                    MessageBox.Show("USB EEPROM is not same for Two boards!", "Warning");
                    System.Environment.Exit(0);
                }
            }

            if ((str2 != "") && (str3 != ""))
            {
                if ((str2 != "") && (str3 != ""))
                {
                    pertXwRegReadSD(pertXGetDeviceHandle(str2), 0x8800, ref b2);
                    pertXwRegReadSD(pertXGetDeviceHandle(str3), 0x8800, ref b3);
                    // Here any difference stops startup, zero readings included.
                    if (b2 != b3)
                    {
                        MessageBox.Show("USB EEPROM is not same for Two boards!", "Warning");
                        System.Environment.Exit(0);
                    }
                }
            }

            uint nHDCPOption = 0;
            // Only the first board of each pair is tested; b1 and b3 are not considered.
            if ((b0 == 0) && (b2 == 0))
            {
                MessageBox.Show("USB EEPROM is 0! Check the hardware!", "Warning");
                System.Environment.Exit(0);
            }
            else
            {
                int nSN0 = 0;
                int nSN1 = 0;
                if ((str0 != "") && (str1 != ""))
                {
                    // Takes the high byte of the first reading and puts the low byte of the second
                    // above it. For example, b0 = 0x1234 and b1 = 0x0056 give 0x12 + 0x5600 =
                    // 0x5612, which is 22034; "d3" pads short values, so 5 becomes "005".
                    nSN0 = ((b0 >> 8) & 0xFF) + ((b1 << 8) & 0xFF00);
                }
                if ((str2 != "") && (str3 != ""))
                {
                    nSN1 = ((b2 >> 8) & 0xFF) + ((b3 << 8) & 0xFF00);
                }

                string strSN0 = "";
                string strSN1 = "";
                if ((str0 != "") && (str1 != ""))
                {
                    strSN0 = String.Format("{0:d3}", nSN0);
                }
                if ((str2 != "") && (str3 != ""))
                {
                    strSN1 = String.Format("{0:d3}", nSN1);
                }

                if (strSN0 != "")
                    nHDCPOption = General.Security.LicenseAuthorization.ValidateTestLicense("License", strSN0, true);
                // The second pair's serial is tried whenever the first gives 0, including when
                // strSN0 was never set.
                if (nHDCPOption == 0)
                {
                    nHDCPOption = General.Security.LicenseAuthorization.ValidateTestLicense("License", strSN1, false);
                }

                if ((nHDCPOption & 0x60000000) == 0x60000000)
                {
                    ProSelect proselect = new ProSelect();
                    Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                    proselect.ShowDialog();
                    uint nProSelect = proselect.GetSelectedVal();
                    bool HDCP23Only = proselect.GetSelectedHDCP23();
                    if (((nHDCPOption & 0x20000) > 0) && ((nHDCPOption & 0x200) > 0))
                    {
                        // The added 0x80 bit is kept by both masks below.
                        nHDCPOption = nHDCPOption | 0x80;
                    }
                    if ((nProSelect & 0x40000000) > 0)
                    {
                        nHDCPOption = nHDCPOption & 0x48CE0080;
                    }
                    else if ((nProSelect & 0x20000000) > 0)
                    {
                        nHDCPOption = nHDCPOption & 0x2000CE80;
                    }
                    if (HDCP23Only)
                    {
                        // Set after masking so neither mask can clear it.
                        nHDCPOption = nHDCPOption | 0x08;
                    }
                    Application.Current.ShutdownMode = ShutdownMode.OnLastWindowClose;
                }
            }

            RegistryKey HKCUser = Registry.CurrentUser;
            RegistryKey KY_SOFTWARE = HKCUser.OpenSubKey("SOFTWARE", RegistryKeyPermissionCheck.ReadWriteSubTree);
            RegistryKey KY_HDCP = KY_SOFTWARE.OpenSubKey("HDCP", true);
            if (KY_HDCP == null)
            {
                KY_HDCP = KY_SOFTWARE.CreateSubKey("HDCP");
            }
            // Written on every run that gets this far, even when the value is 0.
            KY_HDCP.SetValue("Permissions", nHDCPOption);
            HKCUser.Close();

			base.OnStartup(e);

			Bootstrapper bootstrapper = new Bootstrapper();
			bootstrapper.Run();
		}
	}
}
