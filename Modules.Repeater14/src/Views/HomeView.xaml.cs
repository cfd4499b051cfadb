/*
 * Shows the Repeater 1.4 test settings in a property grid and starts the repeater's source and
 * sink runs. The nested Settings class keeps most values in a Configure_Settings store. Each
 * property also copies its value into both the sink and the source hdcp1xTE_core, and most setters
 * send a fresh settings summary to RepeaterModule14. The view gives the grid, the item description
 * box and the status line to the module. StartTestClick checks the license bit for the device type
 * and the report folder, then starts source and sink background threads kept in static fields.
 * Revert and the log path button refresh the grid by reassigning its SelectedObject, so every
 * getter pushes its value into the cores again.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Threading;
using System.Diagnostics;

using Database;

using Microsoft.Practices.Prism.Regions;

using HDCP1xBasic;
using System.ComponentModel;

namespace Modules.Repeater14.Views
{
    /// <summary>
    /// The Repeater14 settings: the settings grid, the log path buttons, the item description and
    /// the status line; Start runs the source and the sink side on their own threads.
    /// </summary>
    [RegionMemberLifetime(KeepAlive = false)]
    public partial class HomeView : Infrastructure.Controls.DemoView
    {
        // Control Menu Struct
        #region
        /// <summary>
        /// Each property keeps its value in Configure_Settings and pushes it to both the sink and
        /// the source core, in the getter too, so showing the grid syncs the cores with the settings.
        /// </summary>
        public class Settings
        {
            #region
            /// <summary>
            /// Holds every value the grid edits except the log path and the CDF strings, which live
            /// only in the cores. The field starts null and is filled by the constructor.
            /// </summary>
            public Configure_Settings _Settings = null;
            /// <summary>
            /// Both cores are fetched from RepeaterModule14 once, at construction. Every accessor
            /// checks them for null, so a missing core is skipped while the stored value still
            /// changes.
            /// </summary>
            private hdcp1xTE_core SinkTE_Core = null;
            private hdcp1xTE_core SourceTE_Core = null;
            #endregion

            /// <summary>
            /// The constructor is private, so instances come only from CreateSetting. Field
            /// initializers run before the constructor body, so _Settings is always null here and a
            /// fresh Configure_Settings(1) is always built.
            /// </summary>
            private Settings()
            {
                if (_Settings == null)
                    _Settings = new Configure_Settings(1);

                // The cores must be fetched before the grid first reads the properties, because
                // every mirrored getter below pushes its value into them.
                SinkTE_Core = RepeaterModule14.Get_TECore("sink");
                SourceTE_Core = RepeaterModule14.Get_TECore("source");

                // Sends the settings summary and the report flag to the module right away, so they
                // are current before any property is edited.
                RepeaterModule14.SettingInfo(_Settings.GetSettingsInfo(3));
                RepeaterModule14.SetIsGenerateReport(_Settings.IsGenerateReport());
            }

            /// <summary>
            /// Gives the view the backing store that RevertEventHandler resets to defaults.
            /// </summary>
            public Configure_Settings Get_ConfSettings()
            {
                return _Settings;
            }

            // Report information
            #region
            [Description(""), Category("Information"), DisplayName("LogPath")]
            public string LogPath
            {
                // The registry value wins only if that directory still exists; the grid shows the
                // sink core's path.
                get
                {
                    // LogP stays null when HKCU\SOFTWARE\HDCP is missing, and a missing value
                    // reads back as the empty string. Neither passes Directory.Exists, so in both
                    // cases the cores keep the path they already have.
                    string LogP = null;
                    Microsoft.Win32.RegistryKey rk1 = Microsoft.Win32.Registry.CurrentUser;
                    Microsoft.Win32.RegistryKey rk2 = rk1.OpenSubKey("SOFTWARE");
                    Microsoft.Win32.RegistryKey rk3 = rk2.OpenSubKey("HDCP");
                    if (rk3 != null)
                    {
                        LogP = rk3.GetValue("Repeater14LogPath", "").ToString();
                        rk3.Close();
                    }
                    rk2.Close();
                    rk1.Close();
                    // A stored folder that was deleted since is left in the registry but not
                    // pushed, and the grid shows the core's current path instead.
                    if (LogP != null && System.IO.Directory.Exists(LogP))
                    {
                        if (SinkTE_Core != null)
                            SinkTE_Core.SetLogPath(LogP);
                        if (SourceTE_Core != null)
                            SourceTE_Core.SetLogPath(LogP);
                    }
                    // The returned path is always the sink core's, so the grid shows the path the
                    // core actually uses, whatever the registry held.
                    if (SinkTE_Core != null)
                        return SinkTE_Core.GetLogPath();
                    else
                        return null;
                }
                // A folder that does not exist is ignored.
                set
                {
                    // Nothing is written for a folder that does not exist, and that includes null
                    // or empty input. The registry and both cores then stay as they were.
                    if (System.IO.Directory.Exists(value))
                    {
                        Microsoft.Win32.RegistryKey rk1 = Microsoft.Win32.Registry.CurrentUser;
                        // SOFTWARE is opened writable because the HDCP subkey may have to be
                        // created under it.
                        Microsoft.Win32.RegistryKey rk2 = rk1.OpenSubKey("SOFTWARE", Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree);
                        Microsoft.Win32.RegistryKey rk3 = rk2.OpenSubKey("HDCP", true);
                        // The first save creates HKCU\SOFTWARE\HDCP; later saves open the existing
                        // key for writing.
                        if (rk3 == null)
                        {
                            rk3 = rk2.CreateSubKey("HDCP");
                        }
                        // The getter reads this registry value back, so the chosen folder survives
                        // a new view or a restart.
                        rk3.SetValue("Repeater14LogPath", value);
                        rk3.Close();
                        rk2.Close();
                        rk1.Close();
                        // Both cores get the same folder, so the sink and source logs end up
                        // together.
                        if (SinkTE_Core != null)
                            SinkTE_Core.SetLogPath(value);
                        if (SourceTE_Core != null)
                            SourceTE_Core.SetLogPath(value);
                    }
                }
            }

            [Description(""), Category("Information"), DisplayName("TE_VERSION")]
            public string TE_VERSION
            {
                // Reading pushes the stored value into both cores, as in every mirrored getter
                // here. The grid reading all properties is what brings freshly fetched cores in
                // line with the stored settings.
                get
                {
                    if (SinkTE_Core != null)
                        SinkTE_Core.Set_TE_VERSION(_Settings.TE_VERSION);
                    if (SourceTE_Core != null)
                        SourceTE_Core.Set_TE_VERSION(_Settings.TE_VERSION);
                    return _Settings.TE_VERSION;
                }

                set
                {
                    // The order is store, push to the cores, then refresh the summary. The summary
                    // is built from _Settings, so the store must be written first.
                    _Settings.TE_VERSION = value;
                    if (SinkTE_Core != null)
                        SinkTE_Core.Set_TE_VERSION(value);
                    if (SourceTE_Core != null)
                        SourceTE_Core.Set_TE_VERSION(value);
                    RepeaterModule14.SettingInfo(_Settings.GetSettingsInfo(3));
                }
            }

            [Description(""), Category("Information"), DisplayName("SW Release Version")]
            public string SW_VERSION
            {
                // This property is read-only, and its value is never pushed to the cores.
                get
                {
                    return _Settings.SW_VERSION;
                }
            }

            [Description("HDMI,MHL"), Category("Information"), DisplayName("DEVICE")]
            public _E_devName DEVICE
            {
                get
                {
                    if (SinkTE_Core != null)
                        SinkTE_Core.Set_DEVICE(_Settings.DEVICE);
                    if (SourceTE_Core != null)
                        SourceTE_Core.Set_DEVICE(_Settings.DEVICE);
                    // DEVICE is kept as a uint in the store and cast to and from _E_devName in
                    // this property.
                    return (_E_devName)_Settings.DEVICE;
                }

                // Changing the device marks the TE uninitialized so the next run re-initializes
                // for HDMI or MHL.
                set
                {
                    _Settings.DEVICE = (uint)value;
                    if (SinkTE_Core != null)
                        SinkTE_Core.Set_DEVICE((uint)value);
                    if (SourceTE_Core != null)
                        SourceTE_Core.Set_DEVICE((uint)value);
                    // Only the DEVICE setter clears the initialized flag. Every other setter here
                    // pushes its value to the cores without forcing a re-initialization.
                    RepeaterModule14.SetTEInitialized(false);
                    RepeaterModule14.SettingInfo(_Settings.GetSettingsInfo(3));
                }
            }

            [Description("PRO1_4:HDCP1.4"), Category("Information"), DisplayName("VERSION")]
            public _E_HdcpProtocol14 VERSION
            {
                get
                {
                    // Always PRO1_4. There is no setter, and nothing is stored or pushed.
                    return _E_HdcpProtocol14.PRO1_4;
                }
            }
            #endregion

            // Control
            #region
            [Description("Test times for each test item"), Category("Controls"), DisplayName("Repeat_Times")]
            public uint Repeat_Times
            {
                get
                {
                    // The repeat count goes to the module, not to the cores, and it is sent again
                    // on each read.
                    RepeaterModule14.Set_Repeat_Times(_Settings.OneXRepeat_Times);
                    return _Settings.OneXRepeat_Times;
                }

                set
                {
                    _Settings.OneXRepeat_Times = value;
                    RepeaterModule14.Set_Repeat_Times(_Settings.OneXRepeat_Times);
                    RepeaterModule14.SettingInfo(_Settings.GetSettingsInfo(3));
                }
            }

            [Description("(s)wait time to let user select video or continue"), Category("Controls"), DisplayName("TimerCount")]
            public uint TimerCount
            {
                get
                {
                    // The stored uint is cast to int for the module.
                    RepeaterModule14.Set_TimerCount((int)_Settings.OneXTimerCount);
                    return _Settings.OneXTimerCount;
                }

                set
                {
                    // Unlike most setters here, this one does not call SettingInfo after the
                    // change.
                    _Settings.OneXTimerCount = value;
                    RepeaterModule14.Set_TimerCount((int)_Settings.OneXTimerCount);
                }
            }
            #endregion

            // Setting
            #region
            [Description(""), Category("Settings"), DisplayName("verbose")]
            public uint verbose
            {
                get
                {
                    // verbose and interim_verbose follow the same pattern as TE_VERSION: reads
                    // push the value, and writes store it, push it and refresh the summary.
                    if (SinkTE_Core != null)
                        SinkTE_Core.Set_verbose(_Settings.verbose);
                    if (SourceTE_Core != null)
                        SourceTE_Core.Set_verbose(_Settings.verbose);
                    return _Settings.verbose;
                }

                set
                {
                    _Settings.verbose = value;
                    if (SinkTE_Core != null)
                        SinkTE_Core.Set_verbose(value);
                    if (SourceTE_Core != null)
                        SourceTE_Core.Set_verbose(value);
                    RepeaterModule14.SettingInfo(_Settings.GetSettingsInfo(3));
                }
            }

            [Description("0: Not print interim result\r\nN: Print N interim results per each line"), Category("Settings"), DisplayName("interim_verbose")]
            public uint interim_verbose
            {
                get
                {
                    if (SinkTE_Core != null)
                        SinkTE_Core.Set_interim_verbose(_Settings.interim_verbose);
                    if (SourceTE_Core != null)
                        SourceTE_Core.Set_interim_verbose(_Settings.interim_verbose);
                    return _Settings.interim_verbose;
                }

                set
                {
                    _Settings.interim_verbose = value;
                    if (SinkTE_Core != null)
                        SinkTE_Core.Set_interim_verbose(value);
                    if (SourceTE_Core != null)
                        SourceTE_Core.Set_interim_verbose(value);
                    RepeaterModule14.SettingInfo(_Settings.GetSettingsInfo(3));
                }
            }

            [Description("Max number of downtream devices that DUT FIFO support"), Category("Settings"), DisplayName("MAX_KSV")]
            public uint Max_KSV
            {
                get
                {
                    // The getter does no clamping, so a stored value above 127 is pushed to the
                    // cores as it is.
                    if (SinkTE_Core != null)
                        SinkTE_Core.Set_Max_KSV(_Settings.OneXmax_ksv);
                    if (SourceTE_Core != null)
                        SourceTE_Core.Set_Max_KSV(_Settings.OneXmax_ksv);
                    return _Settings.OneXmax_ksv;
                }

                // Values above 127 are clamped to 127 before storing.
                set
                {
                    // Example: entering 200 stores and pushes 127, while 100 passes through
                    // unchanged.
                    if (value > 127)
                        value = 127;
                    _Settings.OneXmax_ksv = value;
                    if (SinkTE_Core != null)
                        SinkTE_Core.Set_Max_KSV(value);
                    if (SourceTE_Core != null)
                        SourceTE_Core.Set_Max_KSV(value);
                    RepeaterModule14.SettingInfo(_Settings.GetSettingsInfo(3));
                }
            }

            [Description("Number of DUT authentication count"), Category("Settings"), DisplayName("Authe_Count")]
            public uint Authe_Count
            {
                get
                {
                    if (SinkTE_Core != null)
                        SinkTE_Core.Set_Authe_Count(_Settings.OneXauthe_count);
                    if (SourceTE_Core != null)
                        SourceTE_Core.Set_Authe_Count(_Settings.OneXauthe_count);
                    return _Settings.OneXauthe_count;
                }

                set
                {
                    _Settings.OneXauthe_count = value;
                    if (SinkTE_Core != null)
                        SinkTE_Core.Set_Authe_Count(value);
                    if (SourceTE_Core != null)
                        SourceTE_Core.Set_Authe_Count(value);
                    RepeaterModule14.SettingInfo(_Settings.GetSettingsInfo(3));
                }
            }

            [Description("(ms) HPD pulse width"), Category("Settings"), DisplayName("HPD_time")]
            public uint HPD_time
            {
                get
                {
                    if (SinkTE_Core != null)
                        SinkTE_Core.Set_HPD_time(_Settings.OneXHPD_time);
                    if (SourceTE_Core != null)
                        SourceTE_Core.Set_HPD_time(_Settings.OneXHPD_time);
                    return _Settings.OneXHPD_time;
                }

                set
                {
                    _Settings.OneXHPD_time = value;
                    if (SinkTE_Core != null)
                        SinkTE_Core.Set_HPD_time(value);
                    if (SourceTE_Core != null)
                        SourceTE_Core.Set_HPD_time(value);
                    RepeaterModule14.SettingInfo(_Settings.GetSettingsInfo(3));
                }
            }

            [Description("Monitor supported pattern:720*480P60/720*576P50"), Category("Settings"), DisplayName("Monitor Pattern")]
            public Modules.Transmitter14.Views.HomeView.Settings._E_Monitor_Pattern Monitor_Pattern
            {
                get
                {
                    if (SinkTE_Core != null)
                        SinkTE_Core.Set_Monitor_Pattern(_Settings.OneXmonitor_pattern);
                    if (SourceTE_Core != null)
                        SourceTE_Core.Set_Monitor_Pattern(_Settings.OneXmonitor_pattern);
                    // The enum type belongs to the Transmitter14 view's Settings class, and the
                    // stored uint is cast to it.
                    return (Modules.Transmitter14.Views.HomeView.Settings._E_Monitor_Pattern)_Settings.OneXmonitor_pattern;
                }

                set
                {
                    _Settings.OneXmonitor_pattern = (uint)value;
                    if (SinkTE_Core != null)
                        SinkTE_Core.Set_Monitor_Pattern((uint)value);
                    if (SourceTE_Core != null)
                        SourceTE_Core.Set_Monitor_Pattern((uint)value);
                    RepeaterModule14.SettingInfo(_Settings.GetSettingsInfo(3));
                }
            }

            [Description("Repeater_CP&EDID_HPD: the DUT signals HPD by CP and EDID"), Category("Settings"), DisplayName("Cp&Edid_Hpd")]
            public uint Cp_Edid_Hpd
            {
                get
                {
                    // The remaining Settings properties repeat the mirrored pattern: reads push
                    // the stored value to both cores, and writes store it, push it and refresh the
                    // summary.
                    if (SinkTE_Core != null)
                        SinkTE_Core.Set_Cp_Edid_Hpd(_Settings.OneXcp_edid_hpd);
                    if (SourceTE_Core != null)
                        SourceTE_Core.Set_Cp_Edid_Hpd(_Settings.OneXcp_edid_hpd);
                    return _Settings.OneXcp_edid_hpd;
                }

                set
                {
                    _Settings.OneXcp_edid_hpd = value;
                    if (SinkTE_Core != null)
                        SinkTE_Core.Set_Cp_Edid_Hpd(value);
                    if (SourceTE_Core != null)
                        SourceTE_Core.Set_Cp_Edid_Hpd(value);
                    RepeaterModule14.SettingInfo(_Settings.GetSettingsInfo(3));
                }
            }

            [Description("Repeater_1.1Features_Supported: the DUT supports the HDCP 1.1 features"), Category("Settings"), DisplayName("1.1Features_Supported")]
            public uint Sink_1_1_Feature_Supported
            {
                get
                {
                    if (SinkTE_Core != null)
                        SinkTE_Core.Set_Sink_1_1_Feature_Supported(_Settings.OneXsink_1_1_feature_supported);
                    if (SourceTE_Core != null)
                        SourceTE_Core.Set_Sink_1_1_Feature_Supported(_Settings.OneXsink_1_1_feature_supported);
                    return _Settings.OneXsink_1_1_feature_supported;
                }

                set
                {
                    _Settings.OneXsink_1_1_feature_supported = value;
                    if (SinkTE_Core != null)
                        SinkTE_Core.Set_Sink_1_1_Feature_Supported(value);
                    if (SourceTE_Core != null)
                        SourceTE_Core.Set_Sink_1_1_Feature_Supported(value);
                    RepeaterModule14.SettingInfo(_Settings.GetSettingsInfo(3));
                }
            }

            [Description("The user can generate HPD at the DUT (3C-I-02)"), Category("Settings"), DisplayName("Manual_HPD_Supported")]
            public uint Sink_Manual_HPD_Supported
            {
                get
                {
                    if (SinkTE_Core != null)
                        SinkTE_Core.Set_Sink_Manual_HPD_Supported(_Settings.OneXsink_manual_hpd_supported);
                    if (SourceTE_Core != null)
                        SourceTE_Core.Set_Sink_Manual_HPD_Supported(_Settings.OneXsink_manual_hpd_supported);
                    return _Settings.OneXsink_manual_hpd_supported;
                }

                set
                {
                    _Settings.OneXsink_manual_hpd_supported = value;
                    if (SinkTE_Core != null)
                        SinkTE_Core.Set_Sink_Manual_HPD_Supported(value);
                    if (SourceTE_Core != null)
                        SourceTE_Core.Set_Sink_Manual_HPD_Supported(value);
                    RepeaterModule14.SettingInfo(_Settings.GetSettingsInfo(3));
                }
            }
            #endregion

            // Report information: the sink core's CDF names the log and report folders and heads
            // the report
            #region
            [Description(""), Category("CDF"), DisplayName("Company Name")]
            public string CompanyName
            {
                get
                {
                    // CDF getters read only the sink core, while the setters write both cores. If
                    // the sink core is null, the grid shows null even though the source core
                    // received the value.
                    if (SinkTE_Core != null)
                        return SinkTE_Core.GetCompanyName();
                    else
                        return null;
                }

                set
                {
                    // CDF values are not stored in _Settings, and setting one does not refresh the
                    // settings summary.
                    if (SinkTE_Core != null)
                        SinkTE_Core.SetCompanyName(value);
                    if (SourceTE_Core != null)
                        SourceTE_Core.SetCompanyName(value);
                }
            }
            [Description(""), Category("CDF"), DisplayName("Device Type")]
            public string DeviceType
            {
                get
                {
                    if (SinkTE_Core != null)
                        return SinkTE_Core.GetDeviceType();
                    else
                        return null;
                }

                set
                {
                    if (SinkTE_Core != null)
                        SinkTE_Core.SetDeviceType(value);
                    if (SourceTE_Core != null)
                        SourceTE_Core.SetDeviceType(value);
                }
            }
            [Description(""), Category("CDF"), DisplayName("Product Model#")]
            public string ProductModelNumber
            {
                get
                {
                    if (SinkTE_Core != null)
                        return SinkTE_Core.GetProductModelNumber();
                    else
                        return null;
                }

                set
                {
                    if (SinkTE_Core != null)
                        SinkTE_Core.SetProductModelNumber(value);
                    if (SourceTE_Core != null)
                        SourceTE_Core.SetProductModelNumber(value);
                }
            }
            [Description(""), Category("CDF"), DisplayName("Product Description")]
            public string ProductDescription
            {
                get
                {
                    if (SinkTE_Core != null)
                        return SinkTE_Core.GetProductDescription();
                    else
                        return null;
                }

                set
                {
                    if (SinkTE_Core != null)
                        SinkTE_Core.SetProductDescription(value);
                    if (SourceTE_Core != null)
                        SourceTE_Core.SetProductDescription(value);
                }
            }
            [Description(""), Category("CDF"), DisplayName("SW/FW Revision")]
            public string SWFWRevision
            {
                get
                {
                    if (SinkTE_Core != null)
                        return SinkTE_Core.GetSWFWRevision();
                    else
                        return null;
                }

                set
                {
                    if (SinkTE_Core != null)
                        SinkTE_Core.SetSWFWRevision(value);
                    if (SourceTE_Core != null)
                        SourceTE_Core.SetSWFWRevision(value);
                }
            }
            #endregion

            // Create Settings use PropertyGrid
            public static Settings CreateSetting()
            {
                // This is the only way to build a Settings. Each call makes a new
                // Configure_Settings and fetches the cores again.
                return new Settings();
            }
        }
        #endregion

        // Constructors
        #region
        public HomeView()
        {
            // Must run first, because the named controls used below (_propertyGrid, rtfItemDesc,
            // StatusTextBlock) are assigned by InitializeComponent.
            InitializeComponent();

            // Assigning the new Settings makes the grid read its properties, and those getters
            // push the stored values into both cores.
            _propertyGrid.SelectedObject = Settings.CreateSetting();
            _propertyGrid.RevertEvent += new ExecutedRoutedEventHandler(RevertEventHandler);

            // Each new view hands its own description box and status line to the module, since the
            // view is not kept alive in its region.
            RepeaterModule14.SetControlHandler(rtfItemDesc);
            RepeaterModule14.SetStatusTextBlock(StatusTextBlock);
            // Every new view forces re-initialization before the next test run.
            RepeaterModule14.SetTEInitialized(false);
        }
        #endregion

        // Start button click
        #region
        public static void StartTestClick()
        {
            // Check permisions first: the HDCP 1.4 interface bit of the sink core's device
            uint _permissions = RepeaterModule14.GetPermissions();
            // The device string comes from the sink core. "MHL" and "HDMI" each need their own
            // license bit, and any other string skips the license check.
            string duttype = RepeaterModule14.Get_TECore("sink").Get_DEVICE();

            if (duttype == "MHL")
            {
                // Example: for "HDMI" with the Inter1_4_HDMI bit clear, the warning shows and no
                // thread starts. The MHL bit is not consulted for HDMI.
                if ((_permissions & (uint)_HDCP_Features.Inter1_4_MHL) == 0)
                {
                    Xceed.Wpf.Toolkit.MessageBox.Show(null, "Not support MHL3 test, please update the license!!", "Warning");
                    return;
                }
            }
            else if (duttype == "HDMI")
            {
                if ((_permissions & (uint)_HDCP_Features.Inter1_4_HDMI) == 0)
                {
                    Xceed.Wpf.Toolkit.MessageBox.Show(null, "Not support HDMI test, please update the license!!", "Warning");
                    return;
                }
            }

            // Both calls run on the caller's thread before the folder check, so the click waits
            // until pending finalizers have finished.
            GC.Collect();
            GC.WaitForPendingFinalizers();

            // Check for the TestReports path.
            if (RepeaterModule14.CheckExistDirectory())
                return;

            // One source and one sink thread; a new one starts only when the last has ended. A
            // background thread's state carries the Background flag beside the others, so each
            // flag is tested on its own.
            if (source_thrd == null || (source_thrd.ThreadState & System.Threading.ThreadState.Stopped) != 0 || (source_thrd.ThreadState & System.Threading.ThreadState.Aborted) != 0)
            {
                // The thread is kept in a static field, so later clicks see it even when they come
                // from a new view.
                source_thrd = new Thread(SourceThreadFunc);
                // A background thread does not keep the process alive if the application exits
                // while a run is still going.
                source_thrd.IsBackground = true;
                source_thrd.Start();
            }
            else if ((source_thrd.ThreadState & System.Threading.ThreadState.Background) != 0)
            {
                // Reached when the earlier thread is neither stopped nor aborted. Every thread
                // created here is a background thread, so a running one lands in this branch. The
                // sink check below still runs either way.
                Xceed.Wpf.Toolkit.MessageBox.Show(null, "Repeater Source BackThread is still running, pleas abort it first!!", "Warning");
            }

            // Example: if the source run is still going but the sink run has ended, the source
            // warning shows and only a new sink thread starts.
            if (sink_thrd == null || (sink_thrd.ThreadState & System.Threading.ThreadState.Stopped) != 0 || (sink_thrd.ThreadState & System.Threading.ThreadState.Aborted) != 0)
            {
                sink_thrd = new Thread(SinkThreadFunc);
                sink_thrd.IsBackground = true;
                sink_thrd.Start();
            }
            else if ((sink_thrd.ThreadState & System.Threading.ThreadState.Background) != 0)
            {
                Xceed.Wpf.Toolkit.MessageBox.Show(null, "Repeater Sink BackThread is still running, pleas abort it first!!", "Warning");
            }
        }
        #endregion

        #region
        /// <summary>
        /// These fields are static, so the threads outlive any one HomeView and are shared by every
        /// instance. StartTestClick is the only code that assigns them.
        /// </summary>
        static Thread source_thrd = null;
        static Thread sink_thrd = null;

        /// <summary>
        /// Passes the start button to the module as an untyped object.
        /// </summary>
        public static void SetStartButtonHandler(Object StartButton)
        {
            RepeaterModule14.SetStartButtonHandler(StartButton);
        }

        /// <summary>
        /// LogWin is the sink side's log and LogExWin the source side's; a null LogWin leaves the
        /// current handlers in place.
        /// </summary>
        private static void SetLogHandler(Object LogWin, Object LogExWin = null)
        {
            // A null LogWin returns without calling the module, even when LogExWin is given.
            if (LogWin != null)
            {
                RepeaterModule14.SetLogHandler(LogWin, LogExWin);
            }
        }

        public static void SourceThreadFunc()
        {
            // Runs on the thread started by StartTestClick. The thread reaches Stopped when this
            // call returns, and only then can the next click start a new source thread.
            RepeaterModule14.run_repeater_source("sink", 0);
        }

        public static void SinkThreadFunc()
        {
            // Does the same for the sink thread, passing its arguments as they stand.
            RepeaterModule14.run_repeater_sink("source", 0);
        }
        #endregion

        #region
        private void RevertEventHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // The grid's object is the Settings built in the constructor, and its backing store is
            // what gets reset.
            Settings _Setting = _propertyGrid.SelectedObject as Settings;
            Configure_Settings ConfigureSetting = _Setting.Get_ConfSettings();
            if (ConfigureSetting != null)
            {
                // After the reset, the grid is cleared and given the same object again. That
                // forces it to re-read every property, and those getters push the default values
                // into both cores.
                ConfigureSetting.RevertToDef();
                _propertyGrid.SelectedObject = null;
                _propertyGrid.SelectedObject = _Setting;
            }
        }

        private void SetLogPath_Click(object sender, RoutedEventArgs e)
        {
            // The folder dialog is a WinForms one, opened at the sink core's current path through
            // the LogPath getter.
            System.Windows.Forms.FolderBrowserDialog LogFolder = new System.Windows.Forms.FolderBrowserDialog();
            Settings _Setting = _propertyGrid.SelectedObject as Settings;

            LogFolder.SelectedPath = _Setting.LogPath;
            // Any result other than Cancel is accepted. The LogPath setter then ignores a folder
            // that does not exist.
            if (LogFolder.ShowDialog() != System.Windows.Forms.DialogResult.Cancel)
            {
                _Setting.LogPath = LogFolder.SelectedPath;
                // Reassigning the object refreshes the grid, so it shows the new path and pushes
                // every setting again.
                _propertyGrid.SelectedObject = null;
                _propertyGrid.SelectedObject = _Setting;
            }
        }

        private void OpenLog_Click(object sender, RoutedEventArgs e)
        {
            hdcp1xTE_core TE_Core = RepeaterModule14.Get_TECore("sink");
            if (TE_Core != null)
            {
                // Opens Explorer on the sink core's log folder. Nothing happens when there is no
                // sink core.
                Process.Start("explorer.exe", TE_Core.GetLogPath());
            }
        }
        #endregion
    }
}
