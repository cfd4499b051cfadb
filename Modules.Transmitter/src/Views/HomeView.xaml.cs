/*
 * Connects the transmitter test page to the shared TE core and to TransmitterModule. A nested
 * Settings object sits in the property grid: its getters push the stored values into the core, and
 * its setters store a value, forward it to the core and republish the settings summary and report
 * flag to the module. HomeView builds a fresh Settings for each view and hands the module its
 * description box and status text block. StartTestClick checks licence bits for the reported
 * device, then starts at most one background worker that calls run_sink. The Revert and log-path
 * handlers change values and then refresh the grid by clearing SelectedObject and assigning it
 * again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;
using Database;
using Infrastructure.Controls;
using Microsoft.Practices.Prism.Regions;
using Xceed.Wpf.Toolkit;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;


namespace Modules.Transmitter.Views
{
    [RegionMemberLifetime(KeepAlive = false)]
    public partial class HomeView : DemoView
    {
        /// <summary>
        /// The object the property grid edits. The Category attribute groups the rows and
        /// DisplayName gives each row's label. The grid lists each public property, so adding a
        /// property here adds a row, and its getter runs whenever the grid reads it.
        /// </summary>
        public class Settings
        {
            /// <summary>
            /// Holds every stored value except the CDF fields and LogPath. Get_ConfSettings returns
            /// this same object, so RevertEventHandler changes the values the grid shows.
            /// </summary>
            public Configure_Settings _Settings = null; 
            /// <summary>
            /// Taken once in the constructor and never refreshed, so a Settings object keeps
            /// whichever core Get_TECore returned when it was created.
            /// </summary>
            private HDCP2xBasic.hdcp2xTE_core TE_Core = null;
        /// <summary>
        /// The constructor is private, so instances come only from CreateSetting. It loads the
        /// stored settings, takes the shared core, and publishes the settings info and report flag
        /// to the module, so the module's view of the settings matches the grid from the start.
        /// </summary>
        private Settings() {
            // _Settings is always null at this point, because the field initializer has just run,
            // so this check always passes.
            if (_Settings == null)
            _Settings = new Configure_Settings(0);
            // TE_Core may be null here. Every member that uses it checks for null first.
            TE_Core = TransmitterModule.Get_TECore();
            // Starts the SettingInfo then SetIsGenerateReport pair that nearly every setter
            // repeats, so the module keeps up with each edit.
            TransmitterModule.SettingInfo(_Settings.GetSettingsInfo(1));
            TransmitterModule.SetIsGenerateReport(_Settings.IsGenerateReport());

            }
            /// <summary>
            /// Returns the live store, not a copy. Edits made through it skip the core pushes until
            /// the grid reads the properties again.
            /// </summary>
            public Configure_Settings Get_ConfSettings()
            {
                return _Settings;
            }

            /// <summary>
            /// The only setting backed by the registry and the core rather than by _Settings, so
            /// RevertToDef does not touch it.
            /// </summary>
            [Category("Information"),
            DisplayName("LogPath"), Description("")]
            public String LogPath
            {
                get
                {
                    
                    // The getter reads the stored path from HKCU\SOFTWARE\HDCP\TransmitterLogPath.
                    // It pushes that path into the core only when the folder still exists, then
                    // returns the core's path, not the registry value. A missing or empty entry
                    // leaves the core's current path unchanged.
                    String LogPath = null;
                    // The current-user hive, so each Windows user keeps a separate log folder.
                    RegistryKey RgKeyUSERName = Registry.CurrentUser;
                    // Opened without the writable flag, which gives a read-only handle, enough for
                    // a GetValue call.
                    RegistryKey RgKeySoftware = RgKeyUSERName.OpenSubKey("SOFTWARE");
                    // OpenSubKey returns null when HDCP has never been created, for example before
                    // the first save. LogPath then stays null and the core keeps its own path.
                    RegistryKey RgKeyHDCP = RgKeySoftware.OpenSubKey("HDCP");
                    if (RgKeyHDCP != null)
                    {
                        // The "" default applies when the key exists but the value does not.
                        // ToString turns the stored object into the string that is tested below.
                        LogPath = RgKeyHDCP.GetValue("TransmitterLogPath", "").ToString();
                        // Closes the HDCP handle as soon as the value is read. The parent keys are
                        // closed after it.
                        RgKeyHDCP.Close();
                    }
                    // The keys are closed from child to parent, in the reverse of the order they
                    // were opened.
                    RgKeySoftware.Close();
                    RgKeyUSERName.Close();
                    // Directory.Exists returns false for an empty string, so a missing registry
                    // value never reaches SetLogPath.
                    if ((LogPath != null) && Directory.Exists(LogPath) && (TE_Core != null))
                        TE_Core.SetLogPath(LogPath);
                    // The return value comes from the core, so the grid shows whatever path the
                    // core accepted, which can differ from the registry value.
                    if(TE_Core != null)
                    return TE_Core.GetLogPath();
                    else
                    return null;
                }
                // Applies the new path only when a core exists and the folder is on disk.
                // SetLogPath_Click relies on this and then refreshes the grid.
                set
                {
                    if (TE_Core != null)
                    {
                        // Paths that do not exist are ignored completely. Neither the registry nor
                        // the core is updated, so the grid keeps showing the old path.
                        if (Directory.Exists(value))
                        {
                            // The same HKCU\SOFTWARE\HDCP location that the getter reads, so a
                            // saved path is picked up on the next read.
                            RegistryKey RgKeyUSERName = Registry.CurrentUser;
                            // SOFTWARE is opened writable so that the HDCP subkey can be created
                            // under it when it is missing.
                            RegistryKey RgKeySoftware = RgKeyUSERName.OpenSubKey("SOFTWARE", RegistryKeyPermissionCheck.ReadWriteSubTree);
                            // The true argument opens HDCP writable so SetValue can succeed. The
                            // call returns null when the key is missing, which the next check
                            // handles.
                            RegistryKey RgKeyHDCP = RgKeySoftware.OpenSubKey("HDCP", true);
                            if (RgKeyHDCP == null)
                            {
                                //no exist
                                RgKeyHDCP = RgKeySoftware.CreateSubKey("HDCP");
                            }
                            // The path is written to the registry before the core is updated, so
                            // the chosen folder is remembered for the next session.
                            RgKeyHDCP.SetValue("TransmitterLogPath", value);
                            // Each handle is closed after the write, child first, the same as in
                            // the getter.
                            RgKeyHDCP.Close();
                            RgKeySoftware.Close();
                            RgKeyUSERName.Close();
                            // Sent to the core last. If the registry calls throw, the core keeps
                            // its old path.
                            TE_Core.SetLogPath(value);
                        }

                    }
                }
            }

            /// <summary>
            /// The first property that follows the shared pattern: the value lives in _Settings and
            /// is mirrored to the core on every read and every write.
            /// </summary>
            [Category("Information"),
            DisplayName("TE_VERSION"), Description("")]
            public String TE_VERSION
            {
                // Like most getters here, this one also pushes the stored value into the core.
                // Each time the grid reads a property, the core is resynced with _Settings.
                get
                {
                    if (TE_Core != null)
                    {
                        TE_Core.Set_TE_VERSION(_Settings.TE_VERSION);
                    }
                    // Returns the stored copy, not a value read back from the core.
                    return _Settings.TE_VERSION;
                }
                set
                {
                    // The store is updated before the core, so a missing core still keeps the edit
                    // for later pushes.
                    _Settings.TE_VERSION = value;
                    if (TE_Core != null)
                    {
                        TE_Core.Set_TE_VERSION(value);
                    }
                    // Each edit republishes the whole settings summary, not just the changed
                    // field.
                    TransmitterModule.SettingInfo(_Settings.GetSettingsInfo(1));
                    TransmitterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }

            /// <summary>
            /// Read-only in practice, because the setter drops its value.
            /// </summary>
            [Category("Information"),
            DisplayName("SW Release Version"), Description("")]
            public String SW_VERSION
            {
                // The one stored setting whose getter does not push into the core.
                get
                {
                    return _Settings.SW_VERSION;
                }
                // The setter ignores value, so SW_VERSION cannot be changed from the grid. It only
                // republishes the current settings info.
                set
                {
                    TransmitterModule.SettingInfo(_Settings.GetSettingsInfo(1));
                    TransmitterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }


            /// <summary>
            /// The store holds a uint. The getter casts it to _E_devName so the grid can show the
            /// enum value, and the setter casts back to uint for both the store and the core.
            /// </summary>
            [Category("Information"),
             DisplayName("DEVICE"), Description("HDMI,MHL")]
            public HDCP2xBasic._E_devName DEVICE
            {
                get
                {
                    if (TE_Core != null) 
                    { 
                        // The uint value goes straight to the core without going back through the
                        // enum.
                        TE_Core.Set_DEVICE(_Settings.DEVICE); 
                    }
                    return (HDCP2xBasic._E_devName)_Settings.DEVICE;
                }
                set
                {
                    // The uint cast keeps the enum's numeric value, so the store and the core
                    // always hold the same number.
                    _Settings.DEVICE = (uint)value;
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_DEVICE((uint)value); 
                    }
                    // Changing the device marks the TE as uninitialized, so it has to be
                    // initialized again before the next run. No other setting does this.
                    TransmitterModule.SetTEInitialized(false);
                    // Republishes only after SetTEInitialized(false), so the module's summary is
                    // updated after the TE has been marked for re-initialization.
                    TransmitterModule.SettingInfo(_Settings.GetSettingsInfo(1));
                    TransmitterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }

            /// <summary>
            /// Uses the same uint storage and enum casts as DEVICE, but changing the protocol does
            /// not reset the TE's initialized flag.
            /// </summary>
            [Category("Information"),
            DisplayName("VERSION"), Description("PRO2_2:HDCP2.2")]
            public HDCP2xBasic._E_HdcpProtocol VERSION
            {
                // Pushes the stored protocol number into the core on each read, just like DEVICE.
                get
                {
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_VERSION(_Settings.VERSION); 
                    }
                    return (HDCP2xBasic._E_HdcpProtocol)_Settings.VERSION;
                }
                set
                {
                    _Settings.VERSION = (uint)value;
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_VERSION((uint)value); 
                    }
                    TransmitterModule.SettingInfo(_Settings.GetSettingsInfo(1));
                    TransmitterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }

            /// <summary>
            /// Stored in _Settings and handed to the module, not to the core. The module uses it as
            /// the run count for each test item.
            /// </summary>
            [Category("Controls"),
            DisplayName("Repeat_Times"),
            Description("Test times for each test item")]
            public UInt32 Repeat_Times
            {
                // The getter also pushes Repeat_Times to the module, so displaying the grid is
                // enough to sync it.
                get 
                {
                    // Calls the module even when the core is null, because this call does not go
                    // through TE_Core.
                    TransmitterModule.Set_Repeat_Times(_Settings.Repeat_Times);
                    return _Settings.Repeat_Times; 
                }
                set 
                { 
                    // The store is written first, and the module then reads its value back from
                    // the store.
                    _Settings.Repeat_Times = value;
                    TransmitterModule.Set_Repeat_Times(_Settings.Repeat_Times);
                    TransmitterModule.SettingInfo(_Settings.GetSettingsInfo(1));
                    TransmitterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }

            /// <summary>
            /// A per-run wait in seconds, passed to the module as an int instead of going to the
            /// core.
            /// </summary>
            [Category("Controls"),
            DisplayName("TimerCount"),
            Description("(s)wait time to let user select video or continue")]
            public UInt32 TimerCount
            {
                get
                {
                    // The uint value is cast to int for the module. Values above int.MaxValue wrap
                    // to negative numbers.
                    TransmitterModule.Set_TimerCount((int)_Settings.TimerCount); 
                    // Returns the unsigned stored value, while the module receives the int cast of
                    // the same value.
                    return _Settings.TimerCount;
                }
                // Unlike the other setters, this one does not republish settings info or the
                // report flag.
                set
                {
                    // Stores the full uint. Only the module's copy can wrap when cast.
                    _Settings.TimerCount = value;
                    // Worked example: 3000000000 is above int.MaxValue, so the module receives
                    // -1294967296, while the grid keeps showing 3000000000.
                    TransmitterModule.Set_TimerCount((int)_Settings.TimerCount);
                }
            }


            /// <summary>
            /// The C# name differs from the row label. The getter returns the stored value without
            /// pushing it into the core, so the core gets UseTestKey only from this setter.
            /// </summary>
            [Category("Controls"),
            DisplayName("UseFacsimileKeys"),
            Description("Use facsimile keys based on HDCP 2_2_HDMI_Errata_v2.pdf")]
            public UInt32 Set_UseTestKey
            {
                // Unlike the other stored settings, reading this row does not resync the core.
                get { return _Settings.UseTestKey; }
                set
                {
                    // The mask is read on every edit, so a licence change takes effect without
                    // rebuilding the view. For example, 0x08400000 allows facsimile keys, while
                    // 0x00400000 does not.
                    UInt32 FunctionMask = TransmitterModule.GetPermissions();
                    // Bit 0x08000000 of the permission mask controls facsimile keys. When the bit
                    // is clear, the new value is dropped and the grid keeps showing the old
                    // UseTestKey.
                    if ((FunctionMask & 0x08000000) == 0)
                    {
					    // A modal warning. Because the grid still reads the old value, the refused
					    // edit shows up as no change.
					    Xceed.Wpf.Toolkit.MessageBox.Show("Not support FacsimileKeys, please update the license!!", "Warning");
                    }
                    else
                    {
                        // Reached only when the licence bit is set. Store, core and summary are
                        // then updated in the usual order.
                        _Settings.UseTestKey = value;
                        if (TE_Core != null) 
                        { 
                            TE_Core.Set_UseTestKey(value); 
                        }
                        TransmitterModule.SettingInfo(_Settings.GetSettingsInfo(1));
                        TransmitterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                    }
                }
            }

            /// <summary>
            /// From here on every setting follows one pattern: the value is kept in _Settings, the
            /// getter pushes it, and the setter stores, pushes and republishes. The values pass to
            /// the core unchanged, in the units the descriptions give.
            /// </summary>
            [Category("Settings"),
            DisplayName("HPD_time"),
            Description("(ms) HPD pulse width before testing")]
            public UInt32 HPD_time
            {
                // Reading this row is enough to put the stored pulse width back into the core, for
                // example after the grid is refreshed.
                get
                {
                    if (TE_Core != null) 
                    {
                        TE_Core.Set_HPD_time(_Settings.HPD_time); 
                    }
                    return _Settings.HPD_time;
                }
                set
                {
                    // The millisecond value is passed on without a range check, so a 0 reaches the
                    // core as 0.
                    _Settings.HPD_time = value;
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_HPD_time(value); 
                    }
                    TransmitterModule.SettingInfo(_Settings.GetSettingsInfo(1));
                    TransmitterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }

            
            /// <summary>
            /// A separate width from HPD_time. One applies before testing and this one during
            /// testing, so both must be set.
            /// </summary>
            [Category("Settings"),
            DisplayName("HPD_time_CTS"),            
            Description("(ms) HPD pulse width during testing")]
            public UInt32 HPD_time_CTS
            {
                // Pushed on read, like HPD_time. Refreshing the grid restores both widths in the
                // core.
                get
                {
                    if (TE_Core != null) 
                    {
                        TE_Core.Set_HPD_time_CTS(_Settings.HPD_time_CTS); 
                    }
                    return _Settings.HPD_time_CTS;
                }
                set
                {
                    _Settings.HPD_time_CTS = value;
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_HPD_time_CTS(value); 
                    }
                    TransmitterModule.SettingInfo(_Settings.GetSettingsInfo(1));
                    TransmitterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }

            /// <summary>
            /// Stored as a uint flag. The code forwards any value the grid accepts, not only 0 or
            /// 1.
            /// </summary>
            [Category("Settings"),
            DisplayName("Not_stop_hdcp_dis_error"),
            Description("Not stop when detect hdcp disable error")]
            public UInt32 Not_stop_hdcp_disable_error
            {
                // The getter resyncs the core, so a refresh reapplies this flag as well.
                get
                {
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_Not_stop_hdcp_disable_error(_Settings.Not_stop_hdcp_disable_error);
                    }
                    return _Settings.Not_stop_hdcp_disable_error;
                }
                set
                {
                    _Settings.Not_stop_hdcp_disable_error = value;
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_Not_stop_hdcp_disable_error(value); 
                    }
                    TransmitterModule.SettingInfo(_Settings.GetSettingsInfo(1));
                    TransmitterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }

            /// <summary>
            /// The Description gives 1 as the default and 0 as the other choice. Other numbers are
            /// still stored and sent to the core unchanged.
            /// </summary>
            [Category("Settings"),
            DisplayName("HDCP_EN_CLR"),
            Description(
@"In the sink(TE) side.
  1: TE clears HDCP_EN when TE generates HPD pulse. (default)
  0: TE does not clear HDCP_EN")]
            public UInt32 HDCP_EN_CLR
            {
                // Sends the stored flag to the core each time the row is drawn.
                get
                {
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_HDCP_EN_CLR(_Settings.HDCP_EN_CLR); 
                    }
                    return _Settings.HDCP_EN_CLR;
                }
                set
                {
                    _Settings.HDCP_EN_CLR = value;
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_HDCP_EN_CLR(value); 
                    }
                    TransmitterModule.SettingInfo(_Settings.GetSettingsInfo(1));
                    TransmitterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }

            /// <summary>
            /// The description lists a spec figure and a suggested setting. The code itself sets no
            /// default, which comes from Configure_Settings.
            /// </summary>
            [Category("Settings"),
            DisplayName("H_timeout_11T2"),
            Description("(ms) (spec 200ms)wait time before sending H' for 1A_11T21 and Stored_km (203)")]
            public UInt32 H_timeout_11T2
            {
                // Like the other timeouts, this one is resent to the core on each read.
                get
                {
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_H_timeout_11T2(_Settings.H_timeout_11T2); 
                    }
                    return _Settings.H_timeout_11T2;
                }
                set
                {
                    _Settings.H_timeout_11T2 = value;
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_H_timeout_11T2(value); 
                    }
                    TransmitterModule.SettingInfo(_Settings.GetSettingsInfo(1));
                    TransmitterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }

            /// <summary>
            /// Pairs with H_timeout_11T2. This one covers the path without a stored km, the other
            /// the stored-km path.
            /// </summary>
            [Category("Settings"),
            DisplayName("H_timeout_11T3"),
            Description("(ms) (spec 1000ms) wait time before sending H' for 1A_11T31 and No_stroed_km (1020)")]
            public UInt32 H_timeout_11T3
            {
                // The getter pushes the stored value, so a reverted default reaches the core on
                // the next refresh.
                get
                {
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_H_timeout_11T3(_Settings.H_timeout_11T3); 
                    }
                    return _Settings.H_timeout_11T3;
                }
                set
                {
                    _Settings.H_timeout_11T3 = value;
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_H_timeout_11T3(value); 
                    }
                    TransmitterModule.SettingInfo(_Settings.GetSettingsInfo(1));
                    TransmitterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }

            /// <summary>
            /// The L' wait, kept separate from the H' waits above, with its own store field and
            /// core setter.
            /// </summary>
            [Category("Settings"),
            DisplayName("L_timeout_13T2"),
            Description("(ms) (spec 20ms) wait time before sending L' for 1A_13T21 (21)")]
            public UInt32 L_timeout_13T2
            {
                // Resent on each read, like every other timeout.
                get
                {
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_L_timeout_13T2(_Settings.L_timeout_13T2); 
                    }
                    return _Settings.L_timeout_13T2;
                }
                set
                {
                    _Settings.L_timeout_13T2 = value;
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_L_timeout_13T2(value); 
                    }
                    TransmitterModule.SettingInfo(_Settings.GetSettingsInfo(1));
                    TransmitterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }

            /// <summary>
            /// The V' wait, with its own store field and core setter.
            /// </summary>
            [Category("Settings"),
            DisplayName("V_timeout_02T2"),
            Description("(ms) (spec 3000ms) wait time before sending V' for 1B_02T2(3300)")]
            public UInt32 V_timeout_02T2
            {
                // Follows the same push-on-read pattern as the other waits.
                get
                {
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_V_timeout_02T2(_Settings.V_timeout_02T2); 
                    }
                    return _Settings.V_timeout_02T2;
                }
                set
                {
                    _Settings.V_timeout_02T2 = value;
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_V_timeout_02T2(value); 
                    }
                    TransmitterModule.SettingInfo(_Settings.GetSettingsInfo(1));
                    TransmitterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }

            /// <summary>
            /// The M' wait in milliseconds, forwarded unchanged.
            /// </summary>
            [Category("Settings"),
            DisplayName("M_timeout_10T2"),
            Description("(ms) (spec 100ms) wait time before sending M' for 1B_10T2(110)")]
            public UInt32 M_timeout_10T2
            {
                // Resent on each read, like the other waits.
                get
                {
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_M_timeout_10T2(_Settings.M_timeout_10T2); 
                    }
                    return _Settings.M_timeout_10T2;
                }
                set
                {
                    _Settings.M_timeout_10T2 = value;
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_M_timeout_10T2(value); 
                    }
                    TransmitterModule.SettingInfo(_Settings.GetSettingsInfo(1));
                    TransmitterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }

            /// <summary>
            /// The first of five receive-time limits. Each one bounds how long the TE waits for one
            /// source message and has its own core setter.
            /// </summary>
            [Category("Settings"),
            DisplayName("AKE_init_receive_time"),
            Description("(ms) init time, Tx has to send AKE_init within this time parameter")]
            public UInt32 AKE_init_receive_time
            {
                // Pushed on read, so all five limits are restored together when the grid
                // refreshes.
                get
                {
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_AKE_init_receive_time(_Settings.AKE_init_receive_time); 
                    }
                    return _Settings.AKE_init_receive_time;
                }
                set
                {
                    _Settings.AKE_init_receive_time = value;
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_AKE_init_receive_time(value); 
                    }
                    TransmitterModule.SettingInfo(_Settings.GetSettingsInfo(1));
                    TransmitterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }

            /// <summary>
            /// The limit for AKE_Stored_km, kept separate from the AKE_Init limit.
            /// </summary>
            [Category("Settings"),
            DisplayName("AKE_Stored_km_receive_time"),
            Description("(ms) init time, Tx has to send AKE_Stored_km within this time parameter")]
            public UInt32 AKE_Stored_km_receive_time
            {
                get
                {
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_AKE_Stored_km_receive_time(_Settings.AKE_Stored_km_receive_time); 
                    }
                    return _Settings.AKE_Stored_km_receive_time;
                }
                set
                {
                    _Settings.AKE_Stored_km_receive_time = value;
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_AKE_Stored_km_receive_time(value); 
                    }
                    TransmitterModule.SettingInfo(_Settings.GetSettingsInfo(1));
                    TransmitterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }

            /// <summary>
            /// The limit for AKE_Send_H_prime.
            /// </summary>
            [Category("Settings"),
            DisplayName("AKE_Send_H_prime_receive_time"),
            Description("(ms) init time, Tx has to send AKE_Send_H_prime within this time parameter")]
            public UInt32 AKE_Send_H_prime_receive_time
            {
                get
                {
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_AKE_Send_H_prime_receive_time(_Settings.AKE_Send_H_prime_receive_time); 
                    }
                    return _Settings.AKE_Send_H_prime_receive_time;
                }
                set
                {
                    _Settings.AKE_Send_H_prime_receive_time = value;
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_AKE_Send_H_prime_receive_time(value); 
                    }
                    TransmitterModule.SettingInfo(_Settings.GetSettingsInfo(1));
                    TransmitterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }

            /// <summary>
            /// The limit for LC_Init.
            /// </summary>
            [Category("Settings"),
            DisplayName("LC_Init_receive_time"),
            Description("(ms) init time, Tx has to send LC_Init within this time parameter")]
            public UInt32 LC_Init_receive_time
            {
                get
                {
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_LC_Init_receive_time(_Settings.LC_Init_receive_time); 
                    }
                    return _Settings.LC_Init_receive_time;
                }
                set
                {
                    _Settings.LC_Init_receive_time = value;
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_LC_Init_receive_time(value); 
                    }
                    TransmitterModule.SettingInfo(_Settings.GetSettingsInfo(1));
                    TransmitterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }

            /// <summary>
            /// The limit for SKE_Send_Eks, the last of the five.
            /// </summary>
            [Category("Settings"),
            DisplayName("SKE_Send_Eks_receive_time"),
            Description("(ms) init time, Tx has to send SKE_Send_Eks within this time parameter")]
            public UInt32 SKE_Send_Eks_receive_time
            {
                get
                {
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_SKE_Send_Eks_receive_time(_Settings.SKE_Send_Eks_receive_time); 
                    }
                    return _Settings.SKE_Send_Eks_receive_time;
                }
                set
                {
                    _Settings.SKE_Send_Eks_receive_time = value;
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_SKE_Send_Eks_receive_time(value); 
                    }
                    TransmitterModule.SettingInfo(_Settings.GetSettingsInfo(1));
                    TransmitterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }

            /// <summary>
            /// The wait after the source reaches AUTH_done, in milliseconds.
            /// </summary>
            [Category("Settings"),
            DisplayName("AUTH_done_time"),
            Description("(ms) done time, wait time after source goes to AUTH_done")]
            public UInt32 AUTH_done_time
            {
                get
                {
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_AUTH_done_time(_Settings.AUTH_done_time); 
                    }
                    return _Settings.AUTH_done_time;
                }
                set
                {
                    _Settings.AUTH_done_time = value;
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_AUTH_done_time(value); 
                    }
                    TransmitterModule.SettingInfo(_Settings.GetSettingsInfo(1));
                    TransmitterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }

            /// <summary>
            /// Per its Description, 0 disables the capture trigger and any other value is taken as
            /// the address to watch. The code stores and forwards the number as given.
            /// </summary>
            [Category("Settings"),
            DisplayName("trig_ddc_addr"),
            Description(
@"trig logic capture the setted address is detected over DDC line
0: Not capture
N: Capture the address (0x70)")]
            public UInt32 trig_ddc_addr
            {
                // The trigger address is resent on every read, like the numeric settings.
                get
                {
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_trig_ddc_addr(_Settings.trig_ddc_addr); 
                    }
                    return _Settings.trig_ddc_addr;
                }
                set
                {
                    _Settings.trig_ddc_addr = value;
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_trig_ddc_addr(value); 
                    }
                    TransmitterModule.SettingInfo(_Settings.GetSettingsInfo(1));
                    TransmitterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }

            /// <summary>
            /// The DDC bus timeout, forwarded unchanged.
            /// </summary>
            [Category("Settings"),
            DisplayName("ddc_time_out"),
            Description("(ms) DDC time out")]
            public UInt32 ddc_time_out
            {
                get
                {
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_ddc_time_out(_Settings.ddc_time_out); 
                    }
                    return _Settings.ddc_time_out;
                }
                set
                {
                    _Settings.ddc_time_out = value;
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_ddc_time_out(value); 
                    }
                    TransmitterModule.SettingInfo(_Settings.GetSettingsInfo(1));
                    TransmitterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }

            /// <summary>
            /// The time allowed for HDCP to be disabled. Its handling on error is controlled by
            /// Not_stop_hdcp_disable_error above.
            /// </summary>
            [Category("Settings"),
            DisplayName("hdcp_dis_time_out"),
            Description("(ms) HDCP disable within \"hdcp_dis_time_out\"")]
            public UInt32 hdcp_dis_time_out
            {
                get
                {
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_hdcp_dis_time_out(_Settings.hdcp_dis_time_out); 
                    }
                    return _Settings.hdcp_dis_time_out;
                }
                set
                {
                    _Settings.hdcp_dis_time_out = value;
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_hdcp_dis_time_out(value); 
                    }
                    TransmitterModule.SettingInfo(_Settings.GetSettingsInfo(1));
                    TransmitterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }

            /// <summary>
            /// The general message timeout, separate from the DDC and side timeouts.
            /// </summary>
            [Category("Settings"),
            DisplayName("time_out"),
            Description("(ms) Message time out")]
            public UInt32 time_out
            {
                get
                {
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_time_out(_Settings.time_out); 
                    }
                    return _Settings.time_out;
                }
                set
                {
                    _Settings.time_out = value;
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_time_out(value); 
                    }
                    TransmitterModule.SettingInfo(_Settings.GetSettingsInfo(1));
                    TransmitterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }

            /// <summary>
            /// The timeout for the side TE, forwarded unchanged.
            /// </summary>
            [Category("Settings"),
            DisplayName("side_time_out"),
            Description("(ms) Side TE has to clear done bit if it is set")]
            public UInt32 side_time_out
            {
                get
                {
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_side_time_out(_Settings.side_time_out); 
                    }
                    return _Settings.side_time_out;
                }
                set
                {
                    _Settings.side_time_out = value;
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_side_time_out(value); 
                    }
                    TransmitterModule.SettingInfo(_Settings.GetSettingsInfo(1));
                    TransmitterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }

            /// <summary>
            /// A count rather than a time. It is stored under a different field name but follows
            /// the same push pattern.
            /// </summary>
            [Category("Settings"),
            DisplayName("Authe_Count"),
            Description("Number of DUT authentication count")]
            public UInt32 Authe_Count
            {
                // The grid field Authe_Count is stored as TwoXauthe_count in Configure_Settings.
                get
                {
                    // Pushes TwoXauthe_count under the core's Authe_Count setter. Renaming either
                    // side means changing both accessors.
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_Authe_Count(_Settings.TwoXauthe_count); 
                    }
                    return _Settings.TwoXauthe_count;
                }
                set
                {
                    _Settings.TwoXauthe_count = value;
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_Authe_Count(value); 
                    }
                    TransmitterModule.SettingInfo(_Settings.GetSettingsInfo(1));
                    TransmitterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }

            /// <summary>
            /// Per its Description, 1 enables random generation and 0 uses static values. Any other
            /// number is forwarded as is.
            /// </summary>
            [Category("Settings"),
            DisplayName("rand_gen"),
            Description("1: Enable, 0: Debug mode(use static value)")]
            public UInt32 rand_gen
            {
                get
                {
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_rand_gen(_Settings.rand_gen); 
                    }
                    return _Settings.rand_gen;
                }
                set
                {
                    _Settings.rand_gen = value;
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_rand_gen(value); 
                    }
                    TransmitterModule.SettingInfo(_Settings.GetSettingsInfo(1));
                    TransmitterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }

            /// <summary>
            /// Forwarded as a plain number. The code does not check its range.
            /// </summary>
            [Category("Settings"),
            DisplayName("verbose"),
            Description("(ms) done time, wait time after source goes to AUTH_done")]
            public UInt32 verbose
            {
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
                    TransmitterModule.SettingInfo(_Settings.GetSettingsInfo(1));
                    TransmitterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }

            /// <summary>
            /// Per its Description, 0 turns interim printing off and N prints N results per line.
            /// The code forwards any value.
            /// </summary>
            [Category("Settings"),
            DisplayName("interim_verbose"),
            Description(
@"0: Not print interim result
N: Print N interim results per each line
(Recommend: do not use, if you really want to see the interim result, then set as 16)")]
            public UInt32 interim_verbose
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
                    TransmitterModule.SettingInfo(_Settings.GetSettingsInfo(1));
                    TransmitterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }

            /// <summary>
            /// A uint switch between the two REAUTH_REQ reset behaviours listed in its Description.
            /// </summary>
            [Category("Settings"),
            DisplayName("REAUTH_REQ_OLD"),
            Description(
@"REQUTH_REQ
1: (Old way, this is just for Sydney)
  REAUTH_REQ bit will be reset right after DDC master read out RxStatus Register
0: (Spec)
  This value will be reset by the HDCP Receiver on every new authentication initiated by the AKE_Init message.")]
            public UInt32 REAUTH_REQ_OLD
            {
                // Resent on each read, so a refresh reapplies the chosen behaviour.
                get
                {
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_REAUTH_REQ_OLD(_Settings.REAUTH_REQ_OLD); 
                    }
                    return _Settings.REAUTH_REQ_OLD;
                }
                set
                {
                    _Settings.REAUTH_REQ_OLD = value;
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_REAUTH_REQ_OLD(value); 
                    }
                    TransmitterModule.SettingInfo(_Settings.GetSettingsInfo(1));
                    TransmitterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }

            /// <summary>
            /// 0 makes StoredKm mandatory and 1 makes it optional, per its Description. The code
            /// does not restrict the value.
            /// </summary>
            [Category("Settings"),
            DisplayName("TE_ALLOW_NOT_StoredKm"),
            Description(
@"0: StoredKm has to be implemented
1: StoredKm is optional feature")]
            public UInt32 TE_ALLOW_NOT_StoredKm
            {
                get
                {
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_TE_ALLOW_NOT_StoredKm(_Settings.TE_ALLOW_NOT_StoredKm); 
                    }
                    return _Settings.TE_ALLOW_NOT_StoredKm;
                }
                set
                {
                    _Settings.TE_ALLOW_NOT_StoredKm = value;
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_TE_ALLOW_NOT_StoredKm(value); 
                    }
                    TransmitterModule.SettingInfo(_Settings.GetSettingsInfo(1));
                    TransmitterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }

            /// <summary>
            /// A settings row whose value goes to the core through Set_TE_1B_CASCADE_DEPTH, with no
            /// range check in this class.
            /// </summary>
            [Category("Settings"),
            DisplayName("TE_1B_CASCADE_DEPTH"),
            Description("Configuration TE")]
            public UInt32 TE_1B_CASCADE_DEPTH
            {
                get
                {
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_TE_1B_CASCADE_DEPTH(_Settings.TE_1B_CASCADE_DEPTH); 
                    }
                    return _Settings.TE_1B_CASCADE_DEPTH;
                }
                set
                {
                    _Settings.TE_1B_CASCADE_DEPTH = value;
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_TE_1B_CASCADE_DEPTH(value); 
                    }
                    TransmitterModule.SettingInfo(_Settings.GetSettingsInfo(1));
                    TransmitterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }

            /// <summary>
            /// A settings row whose value goes to the core through Set_TE_1B_DEVICE_COUNT, with no
            /// range check in this class.
            /// </summary>
            [Category("Settings"),
            DisplayName("TE_1B_DEVICE_COUNT"),
            Description("Configuration TE")]
            public UInt32 TE_1B_DEVICE_COUNT
            {
                get
                {
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_TE_1B_DEVICE_COUNT(_Settings.TE_1B_DEVICE_COUNT); 
                    }
                    return _Settings.TE_1B_DEVICE_COUNT;
                }

                // The setter stores, pushes and republishes like the others. It is the last of the
                // stored settings.
                set
                {
                    _Settings.TE_1B_DEVICE_COUNT = value;
                    if (TE_Core != null) 
                    { 
                        TE_Core.Set_TE_1B_DEVICE_COUNT(value); 
                    }
                    TransmitterModule.SettingInfo(_Settings.GetSettingsInfo(1));
                    TransmitterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }

            /// <summary>
            /// The CDF fields live only in the core and are not stored in _Settings. They are not
            /// reset by RevertToDef and do not trigger SettingInfo. When there is no core, they
            /// read as null and edits are ignored.
            /// </summary>
            [Category("CDF"),
             DisplayName("Company Name"), Description("")]
            public String CompanyName
            {
                // Reads straight from the core on each draw, so the grid always shows the core's
                // current text.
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

            /// <summary>
            /// A CDF text field passed straight through to the core, like Company Name.
            /// </summary>
            [Category("CDF"),
             DisplayName("Device Type"), Description("")]
            public String DeviceType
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

            /// <summary>
            /// A CDF text field passed straight through to the core.
            /// </summary>
            [Category("CDF"),
             DisplayName("Product Model#"), Description("")]
            public String ProductModelNumber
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

            /// <summary>
            /// A CDF text field passed straight through to the core.
            /// </summary>
            [Category("CDF"),
             DisplayName("Product Description"), Description("")]
            public String ProductDescription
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

            /// <summary>
            /// The last CDF field. Like the others, it is not stored in _Settings.
            /// </summary>
            [Category("CDF"),
             DisplayName("SW/FW Revision"), Description("")]
            public String SWFWRevision
            {
                get
                {
                    if (TE_Core != null)
                        return TE_Core.GetSWFWRevision();
                    else
                        return null;
                }
                // Passes the value to the core when one exists. Without a core the edit is lost,
                // and the row reads null.
                set
                {
                    if (TE_Core != null)
                    {
                        TE_Core.SetSWFWRevision(value);
                    }
                }
            }



            /// <summary>
            /// This is the only way to build a Settings object. Each call loads a fresh
            /// Configure_Settings and republishes it to the module.
            /// </summary>
            public static Settings CreateSetting()
            {
                // Each call runs the private constructor, which loads the store and republishes
                // the summary.
                return new Settings();
            }
        }

        /// <summary>
        /// The thread is static, so all HomeView instances share one worker. A run started from one
        /// view is still seen after the view is recreated.
        /// </summary>
        static Thread thrd = null;
        #region Construct and deconstruct

        /// <summary>
        /// The view is not kept alive (KeepAlive = false), so each navigation builds a new Settings
        /// object and hands the module the new description box and status text block. Marking the
        /// TE as uninitialized forces it to be set up again after the view is recreated.
        /// </summary>
        public HomeView()
        {
            // Must run first, because _propertyGrid, rtfItemDesc and StatusTextBlock are created
            // from XAML here.
            InitializeComponent();
            // A new Settings for each view. When the grid displays it, the getters run and push
            // every stored value into the core.
            _propertyGrid.SelectedObject = Settings.CreateSetting(); 
            // The Revert command resets the settings to their defaults.
            _propertyGrid.RevertEvent += RevertEventHandler;   
            // Hands the module this view's description box. Because the view is rebuilt on each
            // navigation, the module always holds the newest control.
            TransmitterModule.SetControlHandler(rtfItemDesc);
            // Hands the module this view's status text block, replacing the one from any earlier
            // view.
            TransmitterModule.SetStatusTextBlock(StatusTextBlock);
            // Runs after the grid has been populated, so the next run re-initializes the TE with
            // the values just pushed.
            TransmitterModule.SetTEInitialized(false);

        }
        /// <summary>
        /// Static, so a caller does not need a HomeView instance. It checks the licence, settles
        /// the garbage collector, checks the output directory, and only then starts the worker.
        /// </summary>
        public static void StartTestClick()
        {
            // Worked example: with a mask of 0x00C00000, both MHL and HDMI pass. With 0x00400000,
            // an HDMI device is refused at the check below.
            UInt32 FunctionMask = TransmitterModule.GetPermissions();
            // The core must exist here, because Get_DEVICE is called on it without a null check.
            String mDEVICE = TransmitterModule.Get_TECore().Get_DEVICE();
            String mVERSION = TransmitterModule.Get_TECore().Get_VERSION();
            // The licence check is tied to the device string reported by the core. A value other
            // than "MHL" or "HDMI" skips both checks and still goes on to start a run.
            if (mDEVICE == "MHL")
            {
                // Bit 0x00400000 of the permission mask must be set to allow MHL tests. For
                // example, a mask of 0x00800000 passes only HDMI.
                if ((FunctionMask & 0x00400000) == 0)
                {
					Xceed.Wpf.Toolkit.MessageBox.Show("Not support MHL3 test, please update the license!!", "Warning");
                    // Returns before the garbage collection and the thread start, so a refused
                    // licence starts nothing.
                    return;
                }
            }
            else if (mDEVICE == "HDMI")
            {
                // Bit 0x00800000 of the permission mask must be set to allow HDMI tests.
                if ((FunctionMask & 0x00800000) == 0)
                {
					Xceed.Wpf.Toolkit.MessageBox.Show("Not support HDMI test, please update the license!!", "Warning");
                    // The same early return for HDMI as for MHL. Nothing has been started at this
                    // point.
                    return;
                }
            }
            
            // Forces a full collection and waits for finalizers before a run starts, so objects
            // left over from an earlier run are finalized before the next one begins.
            GC.Collect();
            // Blocks the calling thread, the UI thread when called from a click, until every
            // pending finalizer has run.
            GC.WaitForPendingFinalizers();

            // A true result from CheckExistDirectory cancels the start. The run goes ahead only
            // when this returns false.
            if (TransmitterModule.CheckExistDirectory())
                return;

            // A new worker starts only when none exists or the last one has stopped or aborted. A
            // background thread's state carries the Background flag beside the others (running,
            // waiting, stopped), so the flags are tested one by one: a second click while a run is
            // active shows a warning instead of starting a parallel run.
            if (thrd == null ||
               (thrd.ThreadState & System.Threading.ThreadState.Stopped) != 0 ||
               (thrd.ThreadState & System.Threading.ThreadState.Aborted) != 0)
            {
                //Reset
                thrd = new Thread(ThreadFunc);
                // As a background thread the run does not keep the process alive, so closing the
                // application ends any test still in progress.
                thrd.IsBackground = true;
                // Returns at once. The run continues in ThreadFunc, and thrd keeps the handle that
                // the next click tests.
                thrd.Start();
            }
            else if ((thrd.ThreadState & System.Threading.ThreadState.Background) != 0)
            {
                // Every worker is made a background thread, so this branch catches any worker that
                // is still alive. The click only warns and leaves that run alone.
                Xceed.Wpf.Toolkit.MessageBox.Show("BackThread is still running, pleas abort it first!!", "Warning");
            }
        }
        /// <summary>
        /// A static pass-through that gives the start button to the module.
        /// </summary>
        public static void SetStartButtonHandler(object StartButton)
        {
            TransmitterModule.SetStartButtonHandler(StartButton);
        }
        /// <summary>
        /// A null LogWin is ignored, and the module keeps any log handler it already has.
        /// </summary>
        private static void SetLogHandler(object LogWin, object LogExWin = null)
        {

            if(LogWin != null)
            {
                TransmitterModule.SetLogHandler(LogWin);
            }
        }
        public static void ThreadFunc()
        {
            
            // The worker runs one sink session with these fixed arguments. The thread ends when
            // run_sink returns.
            TransmitterModule.run_sink("source", 1, 0);
        }
        #endregion

        #region RevertEvent Handler
        /// <summary>
        /// Handles the grid's Revert command. It resets the store in place and then refreshes the
        /// grid so that the getters push the defaults into the core and the module.
        /// </summary>
        private void RevertEventHandler(Object sender, ExecutedRoutedEventArgs e)
        {  
            // The as cast yields null when the grid holds anything other than Settings.
            Settings ConfSetting = (_propertyGrid.SelectedObject as Settings);
            // This assumes the grid still holds a Settings object. A null SelectedObject throws
            // here, before the null check on tmpSettings.
            Configure_Settings tmpSettings = ConfSetting.Get_ConfSettings();
            if (tmpSettings != null)
            {
                // Changes the same store that the grid's Settings object reads. Repeat_Times and
                // TimerCount reach the module through their getters during the refresh below.
                tmpSettings.RevertToDef();

                // Setting the selected object to null and then back forces PropertyGrid to re-read
                // every property. Assigning the same object again would not refresh the values,
                // and the re-read also pushes the reverted values to the core through the getters.
                _propertyGrid.SelectedObject = null; 
                // Reassigns the same Settings instance, so TE_Core and the other references are
                // kept.
                _propertyGrid.SelectedObject = ConfSetting;
            }
        }

        #endregion
        /// <summary>
        /// Lets the user pick the log folder with the WinForms folder dialog and stores it through
        /// the LogPath property.
        /// </summary>
        private void SetLogPath_Click(object sender, RoutedEventArgs e)
        {
            var fbd = new FolderBrowserDialog();
            // The same Settings instance that the grid holds, so the setter below writes through
            // its core.
            Settings ObjRoot = (_propertyGrid.SelectedObject as Settings);
            // The dialog opens at the current core log path. Choosing a folder that does not exist
            // leaves the setting unchanged.
            fbd.SelectedPath = ObjRoot.LogPath;
            // Opens the dialog modally and waits for the user before the result is checked.
            DialogResult result = fbd.ShowDialog();
            // Any result other than Cancel is accepted, including Abort or No.
            if (result != DialogResult.Cancel)
            {
                // Goes through the LogPath setter, which writes the registry and then the core,
                // and only when the folder exists.
                ObjRoot.LogPath = fbd.SelectedPath;

                // The null-then-reassign forces the grid to show the new LogPath.
                _propertyGrid.SelectedObject = null;
                // Reassigning the same instance makes the LogPath getter run again, which shows
                // the path the core now reports.
                _propertyGrid.SelectedObject = ObjRoot;
            }
        }

        /// <summary>
        /// Opens the log folder without going through Settings, by asking the module for the core
        /// directly.
        /// </summary>
        private void OpenLog_Click(object sender, RoutedEventArgs e)
        {
            // Fetched fresh on each click, unlike the Settings object, which keeps the core it was
            // given when it was created.
            HDCP2xBasic.hdcp2xTE_core TE_Core = TransmitterModule.Get_TECore();
            if(TE_Core != null)
            {
                // Opens the core's current log folder in Explorer. When the path is null or empty,
                // Explorer opens at its default location.
                System.Diagnostics.Process.Start("explorer.exe",TE_Core.GetLogPath());
            }
            
        }
    }
}
