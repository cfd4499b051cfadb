/*
 * Provides the receiver test home view: a property grid of test settings, buttons to pick and open
 * the log folder, and a start/abort pair that runs the receiver test on a background thread. The
 * nested Settings class wraps a Database.Configure_Settings record. Each property setter stores
 * the value there, copies it into the hdcp2xTE_core returned by ReceiverModule.Get_TECore when one
 * exists, and refreshes the module's settings summary and report flag. Most getters also push the
 * stored value into the core, so each time the grid reads its properties the core is brought back
 * in step with the stored settings. StartTestClick checks license bits for the chosen interface
 * and then starts at most one worker thread, kept in a static field shared by all views, which
 * runs the test through ReceiverModule.
 */
using System;
using System.ComponentModel;
using Microsoft.Practices.Prism.Regions;
using Infrastructure.Controls;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;
using HDCP2xBasic;
using HTMLReportEngine;

namespace Modules.Receiver.Views
{
    [RegionMemberLifetime(KeepAlive = false)]
    public partial class HomeView : DemoView
    {
        /// <summary>
        /// Static, so the worker outlives the view and every HomeView instance sees the same
        /// thread. StartTestClick reads its state to decide whether a new run may begin, and
        /// AbortBackThread acts on it.
        /// </summary>
        static Thread thrd = null;
        public HomeView()
        {
            // Must run first, since _propertyGrid, rtfItemDesc and StatusTextBlock are only
            // created by InitializeComponent and are used right below.
            this.InitializeComponent();

            // Building the settings object also sends the settings summary and report flag to
            // ReceiverModule and clears its initialized flag, so each new view resets that module
            // state.
            _propertyGrid.SelectedObject = Settings.CreateSetting();
            
            // The grid's revert command is routed to RevertEventHandler, which restores defaults
            // on this same settings object.
            _propertyGrid.RevertEvent += new ExecutedRoutedEventHandler(RevertEventHandler);

            // Hands the description box and the status text block to ReceiverModule, which keeps
            // them for later output.
            ReceiverModule.SetControlHandler(rtfItemDesc);
            ReceiverModule.SetStatusTextBlock(StatusTextBlock);        
         }

         /// <summary>
         /// Static, so it can be called without a view instance. It gates a run on license bits, on
         /// CheckExistDirectory and on the worker's state, and only then starts ThreadFunc on a new
         /// thread.
         /// </summary>
         public static void StartTestClick()
         {
             // The permission word is a bit set. Each interface tests its own bit, and a clear bit
             // shows a warning and returns before anything is started.
             uint pers = ReceiverModule.GetPermissions();
             string interfaceName = ReceiverModule.Get_TECore().Get_DEVICE();
             string ver = ReceiverModule.Get_TECore().Get_VERSION();
             // Only the names MHL and HDMI are tested; any other interface name skips the license
             // check and goes straight on to the start steps.
             if (interfaceName == "MHL")
             {
                 if ((pers & 0x400000u) == 0)
                 {
                         Xceed.Wpf.Toolkit.MessageBox.Show(null, "Not support MHL3 test, please update the license!!", "Warning");
                         return;
                 }                
             }
             else if (interfaceName == "HDMI")
             {
                 if ((pers & 0x800000u) == 0)
                 {
                     Xceed.Wpf.Toolkit.MessageBox.Show(null, "Not support HDMI test, please update the license!!", "Warning");
                     return;
                 }
             }

             // Forces a full collection and waits for pending finalizers, so objects released by
             // an earlier run are finalized before a new worker is created.
             GC.Collect();
             GC.WaitForPendingFinalizers();

             // A true result stops the start here, with no thread created and no message from this
             // method.
             if (ReceiverModule.CheckExistDirectory()) return;

             // Start a new worker only when none exists or the last one has ended. A background
             // thread's state carries the Background flag beside the others (running, waiting,
             // stopped), so each flag is tested on its own and a live worker gets the warning.
             if (thrd == null || (thrd.ThreadState & System.Threading.ThreadState.Stopped) != 0 || (thrd.ThreadState & System.Threading.ThreadState.Aborted) != 0)
             {
                 // Replaces the reference to any finished worker; only the newest thread is
                 // reachable from this class afterwards.
                 thrd = new Thread(new ThreadStart(ThreadFunc));
                 // As a background thread it does not keep the process alive when the application
                 // exits, even if a test is still running.
                 thrd.IsBackground = true;
                 thrd.Start();
             }
             else if ((thrd.ThreadState & System.Threading.ThreadState.Background) != 0)
             {
                 // Nothing is started in this branch; the current run has to end, or be aborted
                 // through AbortBackThread, before another start succeeds.
                 Xceed.Wpf.Toolkit.MessageBox.Show(null, "BackThread is still running, pleas abort it first!!", "Warning");
             }
         }
         /// <summary>
         /// Passes the start button object through to ReceiverModule without looking at it.
         /// </summary>
         public static void SetStartButtonHandler(object StartButton)
         {
             ReceiverModule.SetStartButtonHandler(StartButton);
         }
         /// <summary>
         /// Calls Thread.Abort on the worker if one was ever created. After the worker ends its
         /// state carries Stopped, which lets StartTestClick start a fresh thread; while the abort
         /// is still pending the state is not yet Stopped, so a quick restart gets the warning
         /// instead.
         /// </summary>
         private void AbortBackThread(object sender, RoutedEventArgs e)
         {
             if(thrd!= null)
                thrd.Abort();
         }
        /// <summary>
        /// Worker entry point. The whole test runs inside this one call; when it returns the thread
        /// ends and its state becomes Stopped.
        /// </summary>
        public static void ThreadFunc()
        {
            ReceiverModule.run_source("sink", 1u, 0u);
        }

        /// <summary>
        /// Forwards only the first window to ReceiverModule; a null window leaves the module's
        /// current log handler untouched.
        /// </summary>
        private static void SetLogHandler(Object LogWin,Object LogExWin)
        { 
            if(LogWin != null)
            {
                ReceiverModule.SetLogHandler(LogWin);
            }
        }
       
        #region ReceiverRegion Settings
        /// <summary>
        /// Restores the stored settings to their defaults and then makes the grid show them.
        /// </summary>
        private void RevertEventHandler(object sender, ExecutedRoutedEventArgs e)
        {
            Settings settings = _propertyGrid.SelectedObject as Settings;
            Database.Configure_Settings _ConfSettings = settings.Get_ConfSettings();
            // With no Configure_Settings behind the grid object, nothing is reverted and the grid
            // is left as it was.
            if (_ConfSettings != null)
            {
                _ConfSettings.RevertToDef();
                // Clearing and reassigning SelectedObject makes the grid read every property
                // again. Since most getters push their value into the core, this also sends the
                // restored defaults on to the test engine.
                _propertyGrid.SelectedObject = null;
                _propertyGrid.SelectedObject = settings;
            }
        }

        private void SetLogPath_Click(object sender, RoutedEventArgs e)
        {
            // The folder picker is a Windows Forms dialog shown from this WPF view; it opens on
            // the folder the property currently reports.
            System.Windows.Forms.FolderBrowserDialog FBD = new System.Windows.Forms.FolderBrowserDialog();
            Settings set = _propertyGrid.SelectedObject as Settings;
            // Reading LogPath goes through its getter, which first reloads the path saved in the
            // registry before asking the core.
            FBD.SelectedPath = set.LogPath;

            // Any result other than Cancel commits the choice. The setter writes the registry and
            // the core only when the folder exists, so a folder that no longer exists leaves both
            // unchanged.
            if (FBD.ShowDialog() != System.Windows.Forms.DialogResult.Cancel)
            {
                set.LogPath = FBD.SelectedPath;
                // Clear and reassign so the grid reads LogPath again and shows the path the core
                // now holds.
                _propertyGrid.SelectedObject = null;
                _propertyGrid.SelectedObject = set;
            }
        }

        private void OpenLog_Click(object sender, RoutedEventArgs e)
        {
            // Opens Windows Explorer on the core's current log folder; when no core is available
            // nothing happens.
            hdcp2xTE_core _TECore = ReceiverModule.Get_TECore();

            if (_TECore != null)
            {
                System.Diagnostics.Process.Start("explorer.exe", _TECore.GetLogPath());
            }
        }
        #endregion
        #region Settings Class
        /// <summary>
        /// Object shown in the property grid. Its attributes set the grid category, label and help
        /// text of each property, and its accessors keep three places in step: the stored
        /// Configure_Settings, the test engine core, and the summary and report flag held by
        /// ReceiverModule.
        /// </summary>
        public class Settings
        {
            /// <summary>
            /// Backing store for every property except LogPath and the CDF group, which are kept
            /// only in the core.
            /// </summary>
            public Database.Configure_Settings _Settings = null;
              /// <summary>
              /// Private, so instances come only from CreateSetting. The field is still null at
              /// this point, so a fresh Configure_Settings is built on each construction; the core
              /// is then captured and the summary, report flag and cleared initialized flag are
              /// pushed to ReceiverModule.
              /// </summary>
              private Settings()
              {
                 if(_Settings == null)  
                    _Settings = new Database.Configure_Settings(0u);
                 TE_Core = ReceiverModule.Get_TECore();
                 
                 ReceiverModule.SettingInfo(_Settings.GetSettingsInfo(2));
                 ReceiverModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                 ReceiverModule.SetTEInitialized(false);
              }
            public Database.Configure_Settings Get_ConfSettings()
            {
                return _Settings;
            }
            /// <summary>
            /// Captured once in the constructor. If the core is null at that moment it stays null,
            /// so every core update below is skipped, and LogPath and the CDF properties return
            /// null.
            /// </summary>
            private hdcp2xTE_core TE_Core = null;
            [Category("Information")]
            [DisplayName("LogPath")]
            [Description("")]
            public string LogPath
            {
                // The registry value under HKEY_CURRENT_USER\SOFTWARE\HDCP takes priority: when it
                // names an existing folder, it is pushed into the core before the core's path is
                // returned.
                get
                {
                    if (TE_Core != null)
                    {
                        string path = null;
                        Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.CurrentUser;
                        Microsoft.Win32.RegistryKey software = rk.OpenSubKey("SOFTWARE");
                        Microsoft.Win32.RegistryKey hdcpSubkey = software.OpenSubKey("HDCP");
                        if (hdcpSubkey != null)
                        {
                            // A missing value yields the default empty string, which
                            // Directory.Exists rejects, so the core keeps its own path.
                            path = hdcpSubkey.GetValue("ReceiverLogPath", "").ToString();
                            hdcpSubkey.Close();
                        }
                        software.Close();
                        rk.Close();
                        if ((path != null) && (System.IO.Directory.Exists(path)))                     
                             TE_Core.SetLogPath(path);

                        // The returned path is always the core's, so a saved registry path that
                        // names a missing folder is never shown.
                        return TE_Core.GetLogPath();
                    }
                    else return null;   

                }
                set
                {
                    // A path that is not an existing folder is dropped without a message; neither
                    // the registry nor the core changes.
                    if (TE_Core != null)
                    {
                        if (System.IO.Directory.Exists(value))
                        {
                            Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.CurrentUser;
                            // Opened for writing, because the HDCP key may have to be created
                            // beneath it.
                            Microsoft.Win32.RegistryKey software = rk.OpenSubKey("SOFTWARE", Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree);  
                            Microsoft.Win32.RegistryKey hdcpSubkey = software.OpenSubKey("HDCP",true);
                            if(hdcpSubkey == null)
                            {
                                // The HDCP key is created on the first save when it does not exist
                                // yet.
                                hdcpSubkey = software.CreateSubKey("HDCP");
                            }
                            hdcpSubkey.SetValue("ReceiverLogPath", value);
                            hdcpSubkey.Close();
                            software.Close();
                            rk.Close();
                            // The core is updated after the registry, so the getter's next reload
                            // from the registry produces the same folder.
                            TE_Core.SetLogPath(value);
                        }                       
                    }
                   
                }
            }
        
            [Category("Information")]
            [DisplayName("TE_VERSION")]
            [Description("")]
            public string TE_VERSION
            {
                get
                {
                    // Reading pushes the stored value into the core, the same pattern most getters
                    // below follow, so a grid refresh resyncs the core.
                    if (TE_Core != null)
                    {
                        TE_Core.Set_TE_VERSION(_Settings.TE_VERSION);
                    }
                    return _Settings.TE_VERSION;
                }
                set
                {
                    // Stores first, then copies into the core, then refreshes the module's summary
                    // and report flag; the setters below follow the same three steps.
                    _Settings.TE_VERSION = value;
                    if (TE_Core != null)
                    {
                        TE_Core.Set_TE_VERSION(value);
                    }

                    ReceiverModule.SettingInfo(_Settings.GetSettingsInfo(2));
                    ReceiverModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }
            [Category("Information")]
            [DisplayName("SW Release Version")]
            [Description("")]
        public string SW_VERSION
        {
            get
            {
                // Reads come straight from the stored settings, with no push into the core.
                return _Settings.SW_VERSION;
            }
            set
            {              
                // Assigning only refreshes the module's summary and report flag from the stored
                // settings.
                ReceiverModule.SettingInfo(_Settings.GetSettingsInfo(2));
                ReceiverModule.SetIsGenerateReport(_Settings.IsGenerateReport());
            }
        }

            /// <summary>
            /// Kept in _Settings.VPG_EN as its uint value; the DEVICE setter writes E_480p there
            /// directly.
            /// </summary>
            public enum _E_VPG
            {
                E_NOPE = 0, // Use external pattern generator
                E_480p = 1, // Use internal Video Pattern Generation, 480p60Hz
                E_720p = 2, // Use internal Video Pattern Generation, 720p60Hz
                E_1080p = 3, // Use internal Video Pattern Generation, 1080p60Hz
            }


            [Category("Information")]
            [DisplayName("DEVICE")]
            [Description("HDMI,MHL")]
            public _E_devName DEVICE
            {
                get
                {
                    if (TE_Core != null) { TE_Core.Set_DEVICE(_Settings.DEVICE); }
                    // The stored uint is cast to _E_devName; a number with no matching member is
                    // still returned as that number.
                    return (_E_devName)_Settings.DEVICE;
                }
                // The forcing of E_480p below runs only when a core exists; without one only
                // DEVICE itself is stored and VPG_EN keeps its value.
                set
                {
                    _Settings.DEVICE = (uint)value;
                    if (TE_Core != null) {TE_Core.Set_DEVICE((uint)value);
                        // Any device other than HDMI forces the internal 480p pattern generator. This
                        // overwrites whatever VPG_EN was chosen before, so set DEVICE before
                        // VPG_EN.
                        if (_Settings.DEVICE != (uint)_E_devName.HDMI)
                        {
                            _Settings.VPG_EN = (uint)_E_VPG.E_480p;
                            TE_Core.Set_VPG_EN((uint)_E_VPG.E_480p);
                        }
                    }

                    // Changing the device clears ReceiverModule's initialized flag, as the VPG_EN
                    // setter also does.
                    ReceiverModule.SetTEInitialized(false);
                    ReceiverModule.SettingInfo(_Settings.GetSettingsInfo(2));
                    ReceiverModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }

            [Category("Information")]
            [DisplayName("VERSION")]
            [Description("PRO2_2:HDCP2.2")]
            public _E_HdcpProtocol VERSION
            {
                get
                {
                    if (TE_Core != null) { TE_Core.Set_VERSION(_Settings.VERSION); }
                    return (_E_HdcpProtocol)_Settings.VERSION;
                }
                set
                {
                    // Unlike DEVICE and VPG_EN, changing the protocol version leaves the module's
                    // initialized flag as it is.
                    _Settings.VERSION = (uint)value;
                    if (TE_Core != null) { TE_Core.Set_VERSION((uint)value); }

                    ReceiverModule.SettingInfo(_Settings.GetSettingsInfo(2));
                    ReceiverModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }


            [Category("Controls")]
            [DisplayName("Repeat_Times")]
            [Description("Test times for each test item")]
            public uint Repeat_Times
            {
                get
                {
                    // The repeat count goes to ReceiverModule itself rather than to the core, both
                    // when read and when written.
                    ReceiverModule.Set_Repeat_Times(_Settings.Repeat_Times);
                    return _Settings.Repeat_Times;
                }
                set
                {
                    _Settings.Repeat_Times = value;
                    ReceiverModule.Set_Repeat_Times(_Settings.Repeat_Times);

                    ReceiverModule.SettingInfo(_Settings.GetSettingsInfo(2));
                    ReceiverModule.SetIsGenerateReport(_Settings.IsGenerateReport()); 
                }
            }

            [Category("Controls")]
            [DisplayName("TimerCount")]
            [Description("(s)wait time to let user select video or continue")]
            public uint TimerCount
            {
                get
                {
                    // The value is cast to int for ReceiverModule; the cast is unchecked by
                    // default, so values above 2147483647 arrive there as negative numbers.
                    ReceiverModule.Set_TimerCount((int)_Settings.TimerCount);
                    return _Settings.TimerCount;
                }
                set
                {
                    // Unlike most setters here, this one does not refresh the settings summary or
                    // report flag.
                    _Settings.TimerCount = value;
                    ReceiverModule.Set_TimerCount((int)_Settings.TimerCount);
                }
            }            


            [Category("Controls")]
            [DisplayName("SelectKey")]
            [Description("Use FacsimileKeys based on HDCP 2_2_HDMI_Errata_v2.pdf")]
            public _E_testkey Set_TestKey
            {
                get
                {
                    // Reading only returns the stored key; unlike most getters it does not push it
                    // into the core.
                    return (_E_testkey)_Settings.SourceTestKey;
                }
                set
                {
                    // Needs its own license bit. Without it a warning is shown and the stored key,
                    // UseTestKey and the core all stay unchanged, so the grid keeps showing the
                    // previous choice.
                    uint pers = ReceiverModule.GetPermissions();
                    if ((pers & 0x8000000u) == 0)
                    {
                        Xceed.Wpf.Toolkit.MessageBox.Show(null, "Not support FacsimileKeys, please update the license!!", "Warning");
                    }
                    else
                    {
                        _Settings.SourceTestKey = (uint)value;
                        if (TE_Core != null) { TE_Core.Set_SourceTestKey((uint)value); }
                        // Key choice E_None clears UseTestKey, and every other choice sets it to 1.
                        // Both the stored settings and the core are updated, so they stay in step.
                        if (_Settings.SourceTestKey == (uint)_E_testkey.E_None)
                        {
                            _Settings.UseTestKey = 0;
                            if (TE_Core != null) { TE_Core.Set_UseTestKey(0); }
                        }
                        else
                        {
                            _Settings.UseTestKey = 1;
                            if (TE_Core != null) { TE_Core.Set_UseTestKey(1); }
                        }
                        ReceiverModule.SettingInfo(_Settings.GetSettingsInfo(2));
                        ReceiverModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                    }
                }
            }

            [Category("Settings")]
            [DisplayName("VPG_EN")]
            [Description("Internal Video Pattern Generation\r\nE_NOPE: Use external pattern generator\r\nE_480p: Use internal Video Pattern Generation, 480p60Hz\r\nE_720p: Use internal Video Pattern Generation, 720p60Hz\r\nE_1080p: Use internal Video Pattern Generation, 1080p60Hz")]
            public _E_VPG VPG_EN
            {
                get
                {
                    if (TE_Core != null) { TE_Core.Set_VPG_EN(_Settings.VPG_EN); }
                    return (_E_VPG)_Settings.VPG_EN;
                }
                set
                {
                    // Like DEVICE, this setter also clears the module's initialized flag after
                    // storing the choice.
                    _Settings.VPG_EN = (uint)value;
                    if (TE_Core != null) { TE_Core.Set_VPG_EN((uint)value); }


                    ReceiverModule.SetTEInitialized(false);
                    ReceiverModule.SettingInfo(_Settings.GetSettingsInfo(2));
                    ReceiverModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }
            [Category("Settings")]
            [DisplayName("DDC_ClkFreq")]
            [Description("DDC output clock freqency for source TE(KHz)")]
            public uint DDC_ClkFreq
            {
                get
                {
                    // Feeds the core's DDC output clock. No range check is made here, so any uint,
                    // zero included, is passed on.
                    if (TE_Core != null) { TE_Core.Set_ddc_output_clk(_Settings.DDC_ClkFreq); }
                    return _Settings.DDC_ClkFreq;
                }
                set
                {
                    _Settings.DDC_ClkFreq = value;
                    if (TE_Core != null) { TE_Core.Set_ddc_output_clk(value); }

                    ReceiverModule.SettingInfo(_Settings.GetSettingsInfo(2));
                    ReceiverModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }

            [Category("Settings")]
            [DisplayName("Not_stop_hdcp_dis_error")]
            [Description("Not stop when detect hdcp disable error")]
            public uint Not_stop_hdcp_disable_error
            {
                get
                {
                    // Stored as a plain uint; the value is handed to the core without being
                    // limited to 0 or 1.
                    if (TE_Core != null) { TE_Core.Set_Not_stop_hdcp_disable_error(_Settings.Not_stop_hdcp_disable_error); }
                    return _Settings.Not_stop_hdcp_disable_error;
                }
                set
                {
                    _Settings.Not_stop_hdcp_disable_error = value;
                    if (TE_Core != null) { TE_Core.Set_Not_stop_hdcp_disable_error(value); }

                    ReceiverModule.SettingInfo(_Settings.GetSettingsInfo(2));
                    ReceiverModule.SetIsGenerateReport(_Settings.IsGenerateReport());  
                }
            }

            //
            // the paramaters testing time
            //

            [Category("Settings")]
            [DisplayName("AKE_init_send_time")]
            [Description("(ms) init time, wait time until source send AKE_init after detecting sink connect")]
            public uint AKE_init_send_time
            {
                get
                {
                    // Like the other timing values below, the number is handed to the core in
                    // milliseconds as typed, with no range check and no conversion.
                    if (TE_Core != null) { TE_Core.Set_AKE_init_send_time(_Settings.AKE_init_send_time); }
                    return _Settings.AKE_init_send_time;
                }
                set
                {
                    _Settings.AKE_init_send_time = value;
                    if (TE_Core != null) { TE_Core.Set_AKE_init_send_time(value); }

                    ReceiverModule.SettingInfo(_Settings.GetSettingsInfo(2));
                    ReceiverModule.SetIsGenerateReport(_Settings.IsGenerateReport());  
                }
            }

            [Category("Settings")]
            [DisplayName("LC_Send_L_prime_receive_time")]
            [Description("(ms) init time, Tx has to send LC_Send_L_prime_receive_time within this time parameter")]
            public uint LC_Send_L_prime_receive_time
            {
                get
                {
                    // Read and write both keep the stored value and the core's
                    // LC_Send_L_prime_receive_time in step.
                    if (TE_Core != null) { TE_Core.Set_LC_Send_L_prime_receive_time(_Settings.LC_Send_L_prime_receive_time); }
                    return _Settings.LC_Send_L_prime_receive_time;
                }
                set
                {
                    _Settings.LC_Send_L_prime_receive_time = value;
                    if (TE_Core != null) { TE_Core.Set_LC_Send_L_prime_receive_time(value); }

                    ReceiverModule.SettingInfo(_Settings.GetSettingsInfo(2));
                    ReceiverModule.SetIsGenerateReport(_Settings.IsGenerateReport());  
                }
            }

            [Category("Settings")]
            [DisplayName("AUTH_done_time")]
            [Description("(ms) done time, wait time after source goes to AUTH_done")]
            public uint AUTH_done_time
            {
                get
                {
                    // Same store, copy and refresh pattern as the other timing values.
                    if (TE_Core != null) { TE_Core.Set_AUTH_done_time(_Settings.AUTH_done_time); }
                    return _Settings.AUTH_done_time;
                }
                set
                {
                    _Settings.AUTH_done_time = value;
                    if (TE_Core != null) { TE_Core.Set_AUTH_done_time(value); }

                    ReceiverModule.SettingInfo(_Settings.GetSettingsInfo(2));
                    ReceiverModule.SetIsGenerateReport(_Settings.IsGenerateReport());  
                }
            }

            [Category("Settings")]
            [DisplayName("trig_ddc_addr")]
            [Description("trig logic capture the setted address is detected over DDC line\r\n0: Not capture\r\nN: Capture the address (0x70)")]
            public uint trig_ddc_addr
            {
                get
                {
                    // Passed to the core unchanged; the grid help text treats 0 as no capture.
                    if (TE_Core != null) { TE_Core.Set_trig_ddc_addr(_Settings.trig_ddc_addr); }
                    return _Settings.trig_ddc_addr;
                }
                set
                {
                    _Settings.trig_ddc_addr = value;
                    if (TE_Core != null) { TE_Core.Set_trig_ddc_addr(value); }

                    ReceiverModule.SettingInfo(_Settings.GetSettingsInfo(2));
                    ReceiverModule.SetIsGenerateReport(_Settings.IsGenerateReport());  
                }
            }
            
            [Category("Settings")]
            [DisplayName("ddc_time_out")]
            [Description("(ms) DDC time out")]
            public uint ddc_time_out
            {
                get
                {
                    // A zero here is passed on unchanged like any other value.
                    if (TE_Core != null) { TE_Core.Set_ddc_time_out(_Settings.ddc_time_out); }
                    return _Settings.ddc_time_out;
                }
                set
                {
                    _Settings.ddc_time_out = value;
                    if (TE_Core != null) { TE_Core.Set_ddc_time_out(value); }

                    ReceiverModule.SettingInfo(_Settings.GetSettingsInfo(2));
                    ReceiverModule.SetIsGenerateReport(_Settings.IsGenerateReport());  
                }
            }
            [Category("Settings")]
            [DisplayName("hdcp_dis_time_out")]
            [Description("(ms) HDCP disable within \"hdcp_dis_time_out\"")]
            public uint hdcp_dis_time_out
            {
                get
                {
                    // Same pattern as the other timeouts; the core receives the raw millisecond
                    // value.
                    if (TE_Core != null) { TE_Core.Set_hdcp_dis_time_out(_Settings.hdcp_dis_time_out); }
                    return _Settings.hdcp_dis_time_out;
                }
                set
                {
                    _Settings.hdcp_dis_time_out = value;
                    if (TE_Core != null) { TE_Core.Set_hdcp_dis_time_out(value); }

                    ReceiverModule.SettingInfo(_Settings.GetSettingsInfo(2));
                    ReceiverModule.SetIsGenerateReport(_Settings.IsGenerateReport());  
                }
            }

            [Category("Settings")]
            [DisplayName("time_out")]
            [Description("(ms) Message time out")]
            public uint time_out
            {
                get
                {
                    // The message timeout is kept in _Settings and copied into the core on each
                    // read and write.
                    if (TE_Core != null) { TE_Core.Set_time_out(_Settings.time_out); }
                    return _Settings.time_out;
                }
                set
                {
                    _Settings.time_out = value;
                    if (TE_Core != null) { TE_Core.Set_time_out(value); }

                    ReceiverModule.SettingInfo(_Settings.GetSettingsInfo(2));
                    ReceiverModule.SetIsGenerateReport(_Settings.IsGenerateReport());  
                }
            }

            [Category("Settings")]
            [DisplayName("rand_gen")]
            [Description("1: Enable, 0: Debug mode(use static value)")]
            public uint rand_gen
            {
                get
                {
                    // Stored as a uint and handed to the core as is; the grid help text lists 1
                    // and 0 as the meaningful values.
                    if (TE_Core != null) { TE_Core.Set_rand_gen(_Settings.rand_gen); }
                    return _Settings.rand_gen;
                }
                set
                {
                    _Settings.rand_gen = value;
                    if (TE_Core != null) { TE_Core.Set_rand_gen(value); }

                    ReceiverModule.SettingInfo(_Settings.GetSettingsInfo(2));
                    ReceiverModule.SetIsGenerateReport(_Settings.IsGenerateReport());  
                }
            }
            [Category("Settings")]
            [DisplayName("verbose")]
            [Description("(ms) done time, wait time after source goes to AUTH_done")]
            public uint verbose
            {
                get
                {
                    // Copies the stored verbose level into the core on each read, like the other
                    // settings.
                    if (TE_Core != null) { TE_Core.Set_verbose(_Settings.verbose); }
                    return _Settings.verbose;
                }
                set
                {
                    _Settings.verbose = value;
                    if (TE_Core != null) { TE_Core.Set_verbose(value); }

                    ReceiverModule.SettingInfo(_Settings.GetSettingsInfo(2));
                    ReceiverModule.SetIsGenerateReport(_Settings.IsGenerateReport());  
                }
            }
            [Category("Settings")]
            [DisplayName("interim_verbose")]
            [Description("0: Not print interim result\r\nN: Print N interim results per each line\r\n(Recommend: do not use, if you really want to see the interim result, then set as 16)")]
            public uint interim_verbose
            {
                get
                {
                    // Passed to the core unchanged; per the grid help text, 0 turns interim output
                    // off.
                    if (TE_Core != null) { TE_Core.Set_interim_verbose(_Settings.interim_verbose); }
                    return _Settings.interim_verbose;
                }
                set
                {
                    _Settings.interim_verbose = value;
                    if (TE_Core != null) { TE_Core.Set_interim_verbose(value); }

                    ReceiverModule.SettingInfo(_Settings.GetSettingsInfo(2));
                    ReceiverModule.SetIsGenerateReport(_Settings.IsGenerateReport()); 
                }
            }

            #region CDF information
            [DisplayName("Company Name")]
            [Category("CDF")]
            [Description("")]
            public string CompanyName
            {
                // The CDF fields live only in the core, not in _Settings. Without a core, reads
                // give null and writes are dropped, and none of these setters refreshes the
                // summary or report flag.
                get
                {
                    if(TE_Core != null)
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

            [DisplayName("Device Type")]
            [Category("CDF")]
            [Description("")]
            public string DeviceType
            {
                // Read straight from the core each time, so the grid shows whatever the core
                // currently holds.
                get
                {
                    if(TE_Core != null)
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

            [DisplayName("Product Model#")]
            [Category("CDF")]
            [Description("")]
            public string ProductModelNumber
            {
                // Same core-only storage as the other CDF fields.
                get
                {
                    if(TE_Core != null)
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

            [Category("CDF")]
            [Description("")]
            [DisplayName("Product Description")]
            public string ProductDescription
            {
                // Reads and writes go directly to the core with no local copy.
                get
                {
                    if(TE_Core != null)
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
            [Category("CDF")]
            [Description("")]
            [DisplayName("SW/FW Revision")]
            public string SWFWRevision
            {
                get
                {
                    // Core-only, like the rest of the CDF group; null is returned when no core was
                    // captured.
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
            /// <summary>
            /// The only way to build a Settings, since the constructor is private. Each call makes
            /// a new Configure_Settings and repeats the constructor's pushes to ReceiverModule.
            /// </summary>
            public static Settings CreateSetting()
            {
                return new Settings();
            }
        }
        #endregion


    }
}
