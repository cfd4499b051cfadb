/*
 * Hosts the settings page of the HDCP 1.4 transmitter test: a nested Settings object is shown in a
 * property grid, and each property reads or writes a Configure_Settings store, mirrors the value
 * into the core returned by TransmitterModule14.Get_TECore and, in most setters, refreshes the
 * module's setting info and report flag. Getters push the stored value into the core or module as
 * well, so displaying or refreshing the grid keeps them in step with the store. The view
 * constructor hands its text controls to TransmitterModule14 and clears its initialized flag.
 * StartTestClick checks the license bits for the chosen device, then runs the test on a single
 * shared background thread. The remaining handlers revert defaults, pick a log folder or open it
 * in Explorer.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Threading;
using System.Diagnostics;

using Database;
using Xceed.Wpf.Toolkit;

using Microsoft.Practices.Unity;
using Microsoft.Practices.Prism.Regions;

using HDCP1xBasic;
using System.ComponentModel;

namespace Modules.Transmitter14.Views
{
    /// <summary>
    /// HomeView.xaml 的交互逻辑
    /// </summary>

    [RegionMemberLifetime(KeepAlive = false)]
    public partial class HomeView : Infrastructure.Controls.DemoView
    {
        /**
        * UI部分变量
        **/
        #region
        // variables
        static Thread thrd = null;
        #endregion

        // Control Menu Struct
        #region
        public class Settings
        {
            #region
            /// <summary>
            /// Per-instance store behind every grid property except LogPath, which uses the
            /// registry and the core, VERSION, which is fixed, and the CDF group, which talks only
            /// to the core.
            /// </summary>
            public Configure_Settings _Settings = null;
            /// <summary>
            /// Assigned only in the constructor, so the object keeps whatever core the module
            /// returned then, null included; every property tests it, and with no core values live
            /// only in _Settings while the LogPath and CDF getters return null.
            /// </summary>
            private hdcp1xTE_core TE_Core = null;
            #endregion

            /// <summary>
            /// Private so instances come only from CreateSetting. The store is created before its
            /// info and report flag are handed to TransmitterModule14, which needs it to exist.
            /// </summary>
            private Settings()
            {
                if (_Settings == null)
                    _Settings = new Configure_Settings(1);

                // The same core instance is fetched by StartTestClick and OpenLog_Click through
                // Get_TECore, so values pushed here are the ones a test run and the log folder
                // use.
                TE_Core = TransmitterModule14.Get_TECore();

                TransmitterModule14.SettingInfo(_Settings.GetSettingsInfo(1));
                TransmitterModule14.SetIsGenerateReport(_Settings.IsGenerateReport());
            }

            public Configure_Settings Get_ConfSettings()
            {
                return _Settings;
            }

            // Report information
            #region
            [Description(""), Category("Information"), DisplayName("LogPath")]
            public string LogPath
            {
                // Reads the Transmitter14LogPath value under HKCU\SOFTWARE\HDCP. A missing HDCP
                // key leaves LogP null and a missing value gives an empty string; neither passes
                // the directory check, so the core keeps its own path. The returned text is the
                // core's path, not the registry's, so after a valid registry entry is pushed they
                // match.
                get
                {
                    string LogP = null; ;
                    Microsoft.Win32.RegistryKey rk1 = Microsoft.Win32.Registry.CurrentUser;
                    Microsoft.Win32.RegistryKey rk2 = rk1.OpenSubKey("SOFTWARE");
                    Microsoft.Win32.RegistryKey rk3 = rk2.OpenSubKey("HDCP");
                    if (rk3 != null)
                    {
                        LogP = rk3.GetValue("Transmitter14LogPath", "").ToString(); ;
                        rk3.Close();
                    }
                    rk2.Close();
                    rk1.Close();
                    // Check if the LogPath is valiable or not!!
                    if (LogP != null && System.IO.Directory.Exists(LogP) && TE_Core != null)
                        TE_Core.SetLogPath(LogP);
                    if (TE_Core != null)
                        return TE_Core.GetLogPath();
                    else
                        return null;
                }
                // Ignored unless a core exists and the folder exists, so an invalid path changes
                // neither the registry nor the core. Otherwise the registry is written first,
                // creating the HDCP key when absent, so the getter reads the same folder back on
                // the next refresh, and then the core is updated.
                set
                {
                    if (TE_Core != null)
                    {
                        if (System.IO.Directory.Exists(value))
                        {
                            Microsoft.Win32.RegistryKey rk1 = Microsoft.Win32.Registry.CurrentUser;
                            Microsoft.Win32.RegistryKey rk2 = rk1.OpenSubKey("SOFTWARE", Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree);
                            Microsoft.Win32.RegistryKey rk3 = rk2.OpenSubKey("HDCP", true);
                            if (rk3 == null)
                            {
                                rk3 = rk2.CreateSubKey("HDCP");
                            }
                            rk3.SetValue("Transmitter14LogPath", value);
                            rk3.Close();
                            rk2.Close();
                            rk1.Close();
                            TE_Core.SetLogPath(value);
                        }
                    }
                }
            }

            [Description(""), Category("Information"), DisplayName("TE_VERSION")]
            public string TE_VERSION
            {
                // Reading re-sends the stored version to the core, so a grid refresh after
                // RevertToDef resynchronizes it.
                get
                {
                    if (TE_Core != null)
                    {
                        TE_Core.Set_TE_VERSION(_Settings.TE_VERSION);
                    }
                    return _Settings.TE_VERSION;
                }

                set
                {
                    // The store is updated before GetSettingsInfo is called, the same store, core,
                    // module order that the other setters follow.
                    _Settings.TE_VERSION = value;
                    if (TE_Core != null)
                    {
                        TE_Core.Set_TE_VERSION(value);
                    }
                    TransmitterModule14.SettingInfo(_Settings.GetSettingsInfo(1));
                    TransmitterModule14.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }

            [Description(""), Category("Information"), DisplayName("SW Release Version")]
            public string SW_VERSION
            {
                get
                {
                    return _Settings.SW_VERSION;
                }

                set
                {
                    TransmitterModule14.SettingInfo(_Settings.GetSettingsInfo(1));
                    TransmitterModule14.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }

            [Description("HDMI,MHL"), Category("Information"), DisplayName("DEVICE")]
            public _E_devName DEVICE
            {
                get
                {
                    if (TE_Core != null)
                    {
                        TE_Core.Set_DEVICE(_Settings.DEVICE);
                    }
                    return (_E_devName)_Settings.DEVICE;
                }

                // The enum is stored as its uint value. Unlike the other setters, a device change
                // also clears the module's initialized flag, as the view constructor does.
                // StartTestClick later reads the device back from the core as the string MHL or
                // HDMI to choose the license bit.
                set
                {
                    _Settings.DEVICE = (uint)value;
                    if (TE_Core != null)
                    {
                        TE_Core.Set_DEVICE((uint)value);
                    }
                    TransmitterModule14.SetTEInitialized(false);
                    TransmitterModule14.SettingInfo(_Settings.GetSettingsInfo(1));
                    TransmitterModule14.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }

            [Description("PRO1_4:HDCP1.4"), Category("Information"), DisplayName("VERSION")]
            public _E_HdcpProtocol14 VERSION
            {
                get
                {
                    // Fixed at PRO1_4 whatever the grid assigns.
                    return _E_HdcpProtocol14.PRO1_4;
                }

                set
                {
                }
            }
            #endregion

            // Control
            #region
            [Description("Test times for each test item"), Category("Controls"), DisplayName("Repeat_Times")]
            public uint Repeat_Times
            {
                // Unlike the core-bound getters, this one pushes the stored count to
                // TransmitterModule14, so merely showing the grid sets the module's repeat count.
                get
                {
                    TransmitterModule14.Set_Repeat_Times(_Settings.OneXRepeat_Times);
                    return _Settings.OneXRepeat_Times;
                }

                set
                {
                    _Settings.OneXRepeat_Times = value;
                    // set Repeat_Times
                    TransmitterModule14.Set_Repeat_Times(_Settings.OneXRepeat_Times);
                    TransmitterModule14.SettingInfo(_Settings.GetSettingsInfo(1));
                    TransmitterModule14.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }

            [Description("(s)wait time to let user select video or continue"), Category("Controls"), DisplayName("TimerCount")]
            public uint TimerCount
            {
                get
                {
                    // The uint is cast unchecked to int, so a stored 4294967295 reaches the module
                    // as -1. Only the module's timer count is set here and in the setter; setting
                    // info and report flag are not refreshed by this property.
                    TransmitterModule14.Set_TimerCount((int)_Settings.OneXTimerCount);
                    return _Settings.OneXTimerCount;
                }

                set
                {
                    _Settings.OneXTimerCount = value;
                    // set TimerCount
                    TransmitterModule14.Set_TimerCount((int)_Settings.OneXTimerCount);
                }
            }
            #endregion

            // Setting
            #region
            [Description("(ms) done time, wait time after source goes to AUTH_done"), Category("Settings"), DisplayName("verbose")]
            public uint verbose
            {
                // Same pattern as the other core-bound getters: the stored value is sent to the
                // core on every read, not only on change.
                get
                {
                    if (TE_Core != null)
                    {
                        TE_Core.Set_verbose(_Settings.verbose);
                    }
                    return _Settings.verbose;
                }

                set
                {
                    _Settings.verbose = value;
                    if (TE_Core != null)
                    {
                        TE_Core.Set_verbose(value);
                    }
                    TransmitterModule14.SettingInfo(_Settings.GetSettingsInfo(1));
                    TransmitterModule14.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }

            [Description("0: Not print interim result\r\nN: Print N interim results per each line\r\n(Recommend: do not use, if you really want to see the interim result, then set as 16)"), Category("Settings"), DisplayName("interim_verbose")]
            public uint interim_verbose
            {
                get
                {
                    if (TE_Core != null)
                    {
                        TE_Core.Set_interim_verbose(_Settings.interim_verbose);
                    }
                    return _Settings.interim_verbose;
                }

                set
                {
                    _Settings.interim_verbose = value;
                    if (TE_Core != null)
                    {
                        TE_Core.Set_interim_verbose(value);
                    }
                    TransmitterModule14.SettingInfo(_Settings.GetSettingsInfo(1));
                    TransmitterModule14.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }

            [Description("Max number of downtream devices that DUT FIFO support"), Category("Settings"), DisplayName("MAX_KSV")]
            public uint Max_KSV
            {
                get
                {
                    if (TE_Core != null)
                    {
                        TE_Core.Set_Max_KSV(_Settings.OneXmax_ksv);
                    }
                    return _Settings.OneXmax_ksv;
                }

                set
                {
                    // Clamped to 127 before storing: assigning 200 stores and sends 127, while 0
                    // through 127 pass unchanged.
                    if (value > 127)
                        value = 127;
                    _Settings.OneXmax_ksv = value;
                    if (TE_Core != null)
                    {
                        TE_Core.Set_Max_KSV(value);
                    }
                    TransmitterModule14.SettingInfo(_Settings.GetSettingsInfo(1));
                    TransmitterModule14.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }

            [Description("Number of DUT authentication count"), Category("Settings"), DisplayName("Authe_Count")]
            public uint Authe_Count
            {
                get
                {
                    if (TE_Core != null)
                    {
                        TE_Core.Set_Authe_Count(_Settings.OneXauthe_count);
                    }
                    return _Settings.OneXauthe_count;
                }

                set
                {
                    _Settings.OneXauthe_count = value;
                    if (TE_Core != null)
                    {
                        TE_Core.Set_Authe_Count(value);
                    }
                    TransmitterModule14.SettingInfo(_Settings.GetSettingsInfo(1));
                    TransmitterModule14.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }

            [Description("(ms) HPD pulse width"), Category("Settings"), DisplayName("HPD_time")]
            public uint HPD_time
            {
                get
                {
                    if (TE_Core != null)
                    {
                        TE_Core.Set_HPD_time(_Settings.OneXHPD_time);
                    }
                    return _Settings.OneXHPD_time;
                }

                set
                {
                    _Settings.OneXHPD_time = value;
                    if (TE_Core != null)
                    {
                        TE_Core.Set_HPD_time(value);
                    }
                    TransmitterModule14.SettingInfo(_Settings.GetSettingsInfo(1));
                    TransmitterModule14.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }

            /// <summary>
            /// Values 0 and 1 correspond to the uint kept in OneXmonitor_pattern; the getter and
            /// setter convert by plain casts with no range check.
            /// </summary>
            public enum _E_Monitor_Pattern
            {
                E_720_480P60 = 0,
                E_720_576P50,
            }

            [Description("Monitor supported pattern:720*480P60/720*576P50"), Category("Settings"), DisplayName("Monitor Pattern")]
            public _E_Monitor_Pattern Monitor_Pattern
            {
                get
                {
                    if (TE_Core != null)
                    {
                        TE_Core.Set_Monitor_Pattern(_Settings.OneXmonitor_pattern);
                    }
                    return (_E_Monitor_Pattern)_Settings.OneXmonitor_pattern;
                }

                set
                {
                    _Settings.OneXmonitor_pattern = (uint)value;
                    if (TE_Core != null)
                    {
                        TE_Core.Set_Monitor_Pattern((uint)value);
                    }
                    TransmitterModule14.SettingInfo(_Settings.GetSettingsInfo(1));
                    TransmitterModule14.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }
            
            // new item to HomeView/setting for switch Cp&Edid_Hpd Function
            [Description("Cp&Edid_Hpd enable"), Category("Settings"), DisplayName("Cp&Edid_Hpd")]
            public uint Cp_Edid_Hpd
            {
                get
                {
                    if (TE_Core != null)
                    {
                        TE_Core.Set_Cp_Edid_Hpd(_Settings.OneXcp_edid_hpd);
                    }
                    return _Settings.OneXcp_edid_hpd;
                }

                set
                {
                    _Settings.OneXcp_edid_hpd = value;
                    if (TE_Core != null)
                    {
                        TE_Core.Set_Cp_Edid_Hpd(value);
                    }
                    TransmitterModule14.SettingInfo(_Settings.GetSettingsInfo(1));
                    TransmitterModule14.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }
            #endregion

            // Report information
            #region
            [Description(""), Category("CDF"), DisplayName("Company Name")]
            public string CompanyName
            {
                // The CDF group bypasses _Settings: values are read from and written to the core
                // only, so with no core they read as null and writes are dropped.
                get
                {
                    if (TE_Core != null)
                        return TE_Core.GetCompanyName();
                    else
                        return null;
                }

                set
                {
                    if (TE_Core != null)
                    {
                        TE_Core.SetCompanyName(value);
                    }
                }
            }
            [Description(""), Category("CDF"), DisplayName("Device Type")]
            public string DeviceType
            {
                get
                {
                    if (TE_Core != null)
                        return TE_Core.GetDeviceType();
                    else
                        return null;
                }

                set
                {
                    if (TE_Core != null)
                    {
                        TE_Core.SetDeviceType(value);
                    }
                }
            }
            [Description(""), Category("CDF"), DisplayName("Product Model#")]
            public string ProductModelNumber
            {
                get
                {
                    if (TE_Core != null)
                        return TE_Core.GetProductModelNumber();
                    else
                        return null;
                }

                set
                {
                    if (TE_Core != null)
                    {
                        TE_Core.SetProductModelNumber(value);
                    }
                }
            }
            [Description(""), Category("CDF"), DisplayName("Product Description")]
            public string ProductDescription
            {
                get
                {
                    if (TE_Core != null)
                        return TE_Core.GetProductDescription();
                    else
                        return null;
                }

                set
                {
                    if (TE_Core != null)
                    {
                        TE_Core.SetProductDescription(value);
                    }
                }
            }
            [Description(""), Category("CDF"), DisplayName("SW/FW Revision")]
            public string SWFWRevision
            {
                get
                {
                    if (TE_Core != null)
                        return TE_Core.GetSWFWRevision();
                    else
                        return null;
                }

                set
                {
                    if (TE_Core != null)
                    {
                        TE_Core.SetSWFWRevision(value);
                    }
                }
            }
            #endregion

            // Create Settings use PropertyGrid
            public static Settings CreateSetting()
            {
                // Called by the view constructor; each call builds a new object with its own
                // Configure_Settings and a fresh core lookup.
                return new Settings();
            }
        } 
        #endregion

        // Constructors
        #region
        public HomeView()
        {
            InitializeComponent();

            // General PropertyGrid as Setting
            _propertyGrid.SelectedObject = Settings.CreateSetting();
            // The grid raises RevertEvent for its revert command; RevertEventHandler below
            // restores defaults and redisplays.
            _propertyGrid.RevertEvent += new ExecutedRoutedEventHandler(RevertEventHandler);

            // The module receives the description box and status text block from this view so that
            // it can report progress into them.
            TransmitterModule14.SetControlHandler(rtfItemDesc);
            TransmitterModule14.SetStatusTextBlock(StatusTextBlock);
            TransmitterModule14.SetTEInitialized(false);
        }
        #endregion

        // Start button click
        #region
        public static void StartTestClick()
        {
            // Check permisions first
            uint _permissions = TransmitterModule14.GetPermissions();
            string duttype = TransmitterModule14.Get_TECore().Get_DEVICE();
            string megversion = TransmitterModule14.Get_TECore().Get_VERSION();

            // Only the strings MHL and HDMI are checked against license bits; any other device
            // string skips the check and the run goes ahead. A zero result of the AND means the
            // required bit is absent from the license mask, and the run is refused with a warning.
            if (duttype == "MHL")
            {
                if ((_permissions & (uint)Permissions._E_Permissions.MHL3_TX_DUT_SPEC) == 0)
                {
                    Xceed.Wpf.Toolkit.MessageBox.Show(null, "Not support MHL3 test, please update the license!!", "Warning");
                    return;
                }
            }
            else if (duttype == "HDMI")
            {
                if ((_permissions & (uint)Permissions._E_Permissions.BASIC_SPEC) == 0)
                {
                    Xceed.Wpf.Toolkit.MessageBox.Show(null, "Not support HDMI test, please update the license!!", "Warning");
                    return;
                }
            }

            // HPD test class function collect
            GC.Collect();
            // CTS test have a lot of Aardvark operation between threads,call WaitForPendingFinalizers to wait for turn to use Aardvark!!
            GC.WaitForPendingFinalizers();

            // Check for the TestReports path.
            if (TransmitterModule14.CheckExistDirectory())
                return;

            // Check if here have a thread running? A background thread's state carries the
            // Background flag beside the others, so each flag is tested on its own.
            if (thrd == null
                ||
                ((thrd.ThreadState & System.Threading.ThreadState.Stopped) != 0)
                ||
                ((thrd.ThreadState & System.Threading.ThreadState.Aborted) != 0)
                )
            {
                // thrd is static, shared by every HomeView, so a new run starts only when no
                // thread exists or the last one has stopped or aborted, keeping at most one run
                // active through this method.
                thrd = new Thread(new ThreadStart(ThreadFunc));
                // A background thread does not keep the process alive, so closing the application
                // does not wait for a run in progress.
                thrd.IsBackground = true;
                thrd.Start();
            }
            else if ((thrd.ThreadState & System.Threading.ThreadState.Background) != 0)
            {
                // No new run is started while the previous thread is alive; the user must abort it
                // first.
                Xceed.Wpf.Toolkit.MessageBox.Show(null, "BackThread is still running, pleas abort it first!!", "Warning");
            }
        }
        #endregion

        #region 
        public static void SetStartButtonHandler(Object StartButton)
        {
            TransmitterModule14.SetStartButtonHandler(StartButton);
        }

        /// <summary>
        /// A null LogWin is ignored and the module is not called.
        /// </summary>
        private static void SetLogHandler(Object LogWin, Object LogExWin = null)
        {
            if (LogWin != null)
            {
                TransmitterModule14.SetLogHandler(LogWin);
            }
        }

        /// <summary>
        /// Runs on the thread started by StartTestClick; when run_sink returns the thread ends, and
        /// its Stopped state lets the next click start a new run.
        /// </summary>
        public static void ThreadFunc()
        {
            TransmitterModule14.run_sink("source", 0x00000001, 0x00000000);
        }
        #endregion

        #region
        /// <summary>
        /// After RevertToDef the grid's object is cleared and set again so the grid reads every
        /// property anew, which also runs the getters that push the values into the core and
        /// module.
        /// </summary>
        private void RevertEventHandler(object sender, ExecutedRoutedEventArgs e)
        {
            Settings _Setting = _propertyGrid.SelectedObject as Settings;
            Configure_Settings ConfigureSetting = _Setting.Get_ConfSettings();
            if(ConfigureSetting != null)
            {
                ConfigureSetting.RevertToDef();
                _propertyGrid.SelectedObject = null;
                _propertyGrid.SelectedObject = _Setting;
            }
        }

        /// <summary>
        /// Opens the folder picker at the current log path. On any result other than Cancel the
        /// choice goes through the LogPath setter, which drops folders that do not exist, and the
        /// grid is then reset to show the resulting path.
        /// </summary>
        private void SetLogPath_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog LogFolder = new System.Windows.Forms.FolderBrowserDialog();
            Settings _Setting = _propertyGrid.SelectedObject as Settings;

            LogFolder.SelectedPath = _Setting.LogPath;
            if (LogFolder.ShowDialog() != System.Windows.Forms.DialogResult.Cancel)
            {
                _Setting.LogPath = LogFolder.SelectedPath;
                _propertyGrid.SelectedObject = null;
                _propertyGrid.SelectedObject = _Setting;
            }
        }

        /// <summary>
        /// Opens Explorer on the core's current log path; nothing happens when the module has no
        /// core.
        /// </summary>
        private void OpenLog_Click(object sender, RoutedEventArgs e)
        {
            HDCP1xBasic.hdcp1xTE_core TE_Core = TransmitterModule14.Get_TECore();
            if(TE_Core != null)
            {
                Process.Start("explorer.exe", TE_Core.GetLogPath());
            }
        }
        #endregion
    }
}
