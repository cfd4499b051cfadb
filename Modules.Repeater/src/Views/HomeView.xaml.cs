/*
 * Binds a property grid to a nested Settings object. Its getters and setters copy each test
 * parameter between a Configure_Settings store and the sink and source test-equipment cores. The
 * view also starts the repeater test on two background threads. The constructor builds Settings
 * through CreateSetting, which captures both cores once and marks the equipment uninitialised. The
 * grid then reads the properties, and most getters push the stored value to both cores as they
 * return it. Most setters store the value, push it, and refresh the module's settings summary and
 * report flag. StartTestClick checks licence bits for the sink core's device, runs the module's
 * directory check, and then starts a source thread and a sink thread once the earlier ones have
 * ended.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Markup;
using Database;
using HDCP2xBasic;
using Infrastructure.Controls;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Win32;
using Xceed.Wpf.Toolkit;
using Xceed.Wpf.Toolkit.PropertyGrid;
using ComboBox = System.Windows.Controls.ComboBox;

namespace Modules.Repeater.Views
{
    /// <summary>
    /// Interaction logic for HomeView.xaml
    /// </summary>
    [RegionMemberLifetime(KeepAlive = false)]
    public partial class HomeView : DemoView
    {
        /// <summary>
        /// InitializeComponent has to run before the body touches _propertyGrid, rtfItemDesc or
        /// StatusTextBlock, because WPF assigns those named fields while loading the XAML inside
        /// that call. Using them earlier would hit null references.
        /// </summary>
        public HomeView()
        {

      
            InitializeComponent();
            // Each view builds a fresh Settings object. Its constructor looks up the sink and
            // source cores and marks the test equipment as not initialised, so opening this screen
            // always forces a new initialisation before the next run.
            _propertyGrid.SelectedObject = Settings.CreateSetting();

            // Revert is handled here and not inside Settings, because the grid has to be re-bound
            // after the defaults are restored.
            _propertyGrid.RevertEvent += new ExecutedRoutedEventHandler(RevertEventHandler);

            // The module writes item descriptions and status text straight into these controls, so
            // they must be registered before any test thread starts.
            RepeaterModule.SetControlHandler(this.rtfItemDesc);
            RepeaterModule.SetStatusTextBlock(this.StatusTextBlock);
            return;
        }
    

        /// <summary>
        /// This is the object shown in the property grid. Each property keeps its value in
        /// Configure_Settings and copies it to the sink core and the source core. Most getters also
        /// push the stored value to both cores, so each time the grid reads the properties (on
        /// binding or re-binding), the cores are brought back in line with the stored settings.
        /// Either core may be null; every push is guarded so a missing core is skipped and the
        /// value is still stored.
        /// </summary>
        public class Settings
        {
            /// <summary>
            /// This field is public, and it is the same reference that Get_ConfSettings returns.
            /// Code holding it can change stored values without any core hearing of the change
            /// until the next getter or setter call. It holds the synced settings. The log path
            /// lives in the registry instead, and the CDF strings live only in the cores.
            /// </summary>
            public Configure_Settings _Settings = null;
            /// <summary>
            /// The constructor is private so that instances come only from CreateSetting. _Settings
            /// is always null at this point, so a new Configure_Settings(0) is always created.
            /// </summary>
            private Settings()
            {
                if (null == _Settings)
                {
                    _Settings = new Configure_Settings(0);
                }
                // These core references are taken once here. If a core is replaced later, this
                // object keeps pushing to the one it captured.
                SinkTE_Core = RepeaterModule.Get_TECore("sink");
                SourceTE_Core = RepeaterModule.Get_TECore("source");
                // This refreshes the settings summary and the report flag from the freshly built
                // settings. Most setters below repeat this pair after a change, so the summary
                // always matches the last edit.
                RepeaterModule.SettingInfo(_Settings.GetSettingsInfo(3));
                RepeaterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                // Any new settings object invalidates an earlier initialisation of the test
                // equipment.
                RepeaterModule.SetTEInitialized(false);
            }

            /// <summary>
            /// Returns the live object, not a copy. RevertEventHandler relies on this: RevertToDef
            /// on the returned reference changes exactly what the getters read and push afterwards.
            /// </summary>
            public Configure_Settings Get_ConfSettings()
            {
                return _Settings;
            }

            /// <summary>
            /// Each call builds a new instance with its own Configure_Settings(0). It repeats the
            /// constructor's side effects: a fresh summary, a fresh report flag, and TE
            /// initialisation cleared. Two views therefore never share stored values.
            /// </summary>
            public static Settings CreateSetting()
            {
                return new Settings();
            }

            /// <summary>
            /// Both fields are set only in the constructor and never reassigned. Every property
            /// that uses them checks each one for null before calling it. Where both are used, the
            /// sink is called before the source, so if a sink call throws, the source call after it
            /// does not happen.
            /// </summary>
            private hdcp2xTE_core SinkTE_Core = null;
            private hdcp2xTE_core SourceTE_Core = null;

            /// <summary>
            /// LogPath is persisted in the registry under HKCU\SOFTWARE\HDCP rather than in
            /// Configure_Settings. It therefore carries over between sessions, while the other
            /// settings start from a new Configure_Settings(0) each time a view is built.
            /// </summary>
            [DisplayName("LogPath")]
            [Category("Information")]
            [Description("")]
            public string LogPath
            {
                // The registry value is the persisted log folder, and the sink core holds the one
                // in use. A stored folder that still exists is pushed to both cores before the
                // sink's path is returned. The result is null when there is no sink core.
                get
                {
                    // Example: the registry holds a folder that exists and only the sink core is
                    // present. The sink is set to that folder, and its GetLogPath result is shown.
                    // With the same registry and no sink core, only the source is set, and the
                    // grid shows null.
                    String ret = null;
                    RegistryKey reg_user = Registry.CurrentUser;
                    // This assumes HKCU\SOFTWARE is present. A missing HDCP subkey leaves ret
                    // null, and the cores keep their current path.
                    RegistryKey key_software = reg_user.OpenSubKey("SOFTWARE");
                    RegistryKey key_hdcp = key_software.OpenSubKey("HDCP");
                    if (key_hdcp != null)
                    {
                        // When the HDCP subkey exists but has no RepeaterLogPath value, GetValue
                        // returns the empty-string default and ret is not null. Directory.Exists
                        // of an empty string is false, so the cores are left untouched in that
                        // case too.
                        ret = key_hdcp.GetValue("RepeaterLogPath", "").ToString();
                        key_hdcp.Close();
                    }
                    // Subkeys are closed before the key they were opened from. When HDCP is
                    // absent, only SOFTWARE and the root are closed.
                    key_software.Close();
                    reg_user.Close();

                    if (ret != null)
                        if (System.IO.Directory.Exists(ret))
                        {
                            if (SinkTE_Core != null)
                            {
                                SinkTE_Core.SetLogPath(ret);
                            }
                            if (SourceTE_Core != null)
                            {
                                SourceTE_Core.SetLogPath(ret);
                            }
                        }
                    // The value comes back from the sink core and not from the registry, so the
                    // grid shows the path the core actually uses.
                    if (SinkTE_Core != null)
                        return (SinkTE_Core.GetLogPath());
                    else
                        return null;
                }
                // A folder that does not exist is ignored: nothing is stored and the cores keep
                // their old path. The grid then shows the unchanged value on the next read.
                set
                {
                    // A null or empty value also fails Directory.Exists, so clearing the field in
                    // the grid writes nothing. The grid's next read of the getter then puts the
                    // core's path back into view.
                    if (System.IO.Directory.Exists(value) == true)
                    {
                        RegistryKey reg_user = Registry.CurrentUser;
                        // SOFTWARE is opened writable because CreateSubKey below needs write
                        // access on its parent. On a read-only handle that call would throw.
                        RegistryKey key_software = reg_user.OpenSubKey("SOFTWARE", RegistryKeyPermissionCheck.ReadWriteSubTree);
                        // The HDCP subkey is opened for writing and created if it is absent, so
                        // the first save works on a clean profile.
                        RegistryKey key_repeater = key_software.OpenSubKey("HDCP", true);
                        if (key_repeater == null)
                        {
                            key_repeater = key_software.CreateSubKey("HDCP");
                        }
                        // The path is persisted first and then pushed to both cores, so the next
                        // session starts with the same folder.
                        key_repeater.SetValue("RepeaterLogPath", value);
                        key_repeater.Close();
                        key_software.Close();
                        reg_user.Close();
                        if (SinkTE_Core != null)
                        {
                            SinkTE_Core.SetLogPath(value);
                        }
                        if (SourceTE_Core != null)
                        {
                            SourceTE_Core.SetLogPath(value);
                        }
                    }
                }
            }
            [Category("Information")]
            [Description("")]
            [DisplayName("TE_VERSION")]
            public string TE_VERSION
            {
                // Reading pushes the stored version to both cores, the same pattern as the other
                // synced settings.
                get
                {
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_TE_VERSION(_Settings.TE_VERSION);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_TE_VERSION(_Settings.TE_VERSION);
                    }
                    return (_Settings.TE_VERSION);
                }
                set
                {
                    // Storing comes before the pushes and the summary refresh. SettingInfo is
                    // built from _Settings, so refreshing first would build the summary from the
                    // previous stored values. The same store, push, refresh order is used by most
                    // setters below.
                    _Settings.TE_VERSION = value;
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_TE_VERSION(value);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_TE_VERSION(value);
                    }
                    RepeaterModule.SettingInfo(_Settings.GetSettingsInfo(3));
                    RepeaterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }
            [Description("")]
            [DisplayName("SW Release Version")]
            [Category("Information")]
            public string SW_VERSION
            {
                // Unlike TE_VERSION, this getter sends nothing to either core. The version is only
                // returned from the stored settings.
                get
                {
                    return (_Settings.SW_VERSION);
                }
                set
                {
                    RepeaterModule.SettingInfo(_Settings.GetSettingsInfo(3));
                    RepeaterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }

            /// <summary>
            /// These numbers are the uint values written to _Settings.DEVICE and passed to
            /// Set_DEVICE. Renumbering a member therefore changes what the cores receive, not just
            /// what the grid shows.
            /// </summary>
            public enum _ERep_devName
            {
                HDMI_HDMI = 0,
                MHL_HDMI = 2,
            };

            /// <summary>
            /// DEVICE takes the enum value: HDMI_HDMI is 0 and MHL_HDMI is 2. The getter casts the
            /// stored uint back without a range check, so a stored 1 would show as an undefined
            /// enum value.
            /// </summary>
            [DisplayName("DEVICE")]
            [Category("Information")]
            [Description("HDMI,MHL")]
            public _ERep_devName DEVICE
            {
                get
                {
                    // The raw stored uint goes to both cores before the cast below, so a core
                    // receives the number even when it matches no enum member.
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_DEVICE(_Settings.DEVICE);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_DEVICE(_Settings.DEVICE);
                    }
                    return ((_ERep_devName)_Settings.DEVICE);
                }
                // Changing the device invalidates the test equipment's initialisation and may also
                // change VPG_EN.
                set
                {
                    // Example: choosing MHL_HDMI stores 2, sends DEVICE 2 to the sink, and sets
                    // stored VPG_EN to 1. It then sends VPG_EN 1 followed by DEVICE 2 to the
                    // source, clears TE initialisation and refreshes the summary. Choosing
                    // HDMI_HDMI stores 0 and leaves VPG_EN unchanged everywhere.
                    _Settings.DEVICE = (uint)value;
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_DEVICE((uint)value);
                    }
                    // For any non-HDMI device the internal pattern generator is forced to 1
                    // (E_480p), both in the stored settings and on the source core. The sink
                    // core is not given this VPG_EN until VPG_EN is next read or set.
                    if (_Settings.DEVICE != 0)
                        _Settings.VPG_EN = 1;
                    if (SourceTE_Core != null)
                    {
                        if (_Settings.DEVICE != 0)
                        {
                            SourceTE_Core.Set_VPG_EN(1);
                        }
                        // The device is sent to the source only after VPG_EN has been set, so the
                        // source already has the pattern setting when it sees the new device.
                        SourceTE_Core.Set_DEVICE((uint)value);
                    }
                    RepeaterModule.SetTEInitialized(false);
                    RepeaterModule.SettingInfo(_Settings.GetSettingsInfo(3));
                    RepeaterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }

            [DisplayName("VERSION")]
            [Description("PRO2_2:HDCP2.2")]
            [Category("Information")]
            public _E_HdcpProtocol VERSION
            {
                get
                {
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_VERSION(_Settings.VERSION);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_VERSION(_Settings.VERSION);
                    }
                    // The stored uint is cast to _E_HdcpProtocol without a range check.
                    return ((_E_HdcpProtocol)_Settings.VERSION);
                }
                set
                {
                    // This setter does not clear TE initialisation, unlike DEVICE and VPG_EN. Only
                    // the stored value, both cores and the summary change.
                    _Settings.VERSION = (uint)value;
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_VERSION((uint)value);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_VERSION((uint)value);
                    }
                    RepeaterModule.SettingInfo(_Settings.GetSettingsInfo(3));
                    RepeaterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }

            [Category("Controls")]
            [DisplayName("Repeat_Times")]
            [Description("Test times for each test item")]
            public uint Repeat_Times
            {
                // Repeat_Times and TimerCount go to the module itself and not to the cores.
                get
                {
                    // Because this getter calls Set_Repeat_Times, simply showing or re-binding the
                    // grid hands the module the stored count. No core is involved.
                    RepeaterModule.Set_Repeat_Times(_Settings.Repeat_Times);
                    return (_Settings.Repeat_Times);
                }
                set
                {
                    // Changing the count does not call SetTEInitialized(false), so the equipment's
                    // initialised state is unaffected by this edit.
                    _Settings.Repeat_Times = value;
                    RepeaterModule.Set_Repeat_Times(_Settings.Repeat_Times);
                    RepeaterModule.SettingInfo(_Settings.GetSettingsInfo(3));
                    RepeaterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }
            [Description("(s)wait time to let user select video or continue")]
            [Category("Controls")]
            [DisplayName("TimerCount")]
            public uint TimerCount
            {
                get
                {
                    // The stored uint is cast to int for the module. Values above int.MaxValue
                    // would turn negative.
                    RepeaterModule.Set_TimerCount((int)_Settings.TimerCount);
                    return (_Settings.TimerCount);
                }
                set
                {
                    // This setter stores and forwards only. It neither refreshes the settings
                    // summary nor sets the report flag, unlike Repeat_Times.
                    _Settings.TimerCount = value;
                    // In the default unchecked context the cast keeps the low 32 bits. Example: a
                    // stored 3000000000 reaches the module as -1294967296.
                    RepeaterModule.Set_TimerCount((int)_Settings.TimerCount);
                }
            }
            [Description("Use FacsimileKeys based on HDCP 2_2_HDMI_Errata_v2.pdf")]
            [Category("Controls")]
            [DisplayName("SelectKey")]
            public _E_testkey Set_TestKey
            {
                get
                {
                    // Reading sends nothing to either core. After a new Settings is built, the
                    // selected key reaches the cores only when the user sets this property.
                    return (_E_testkey)_Settings.SourceTestKey;
                }
                set
                {
                    // Bit 27 of the licence permissions allows selecting the key. 1 << 27 is
                    // 0x08000000, and since << binds tighter than &, the test is permissions &
                    // 0x08000000.
                    uint permissions = RepeaterModule.GetPermissions();

                    if ((permissions & 0x1 << 27) == 0)
                    {
                        //no permission
                        Xceed.Wpf.Toolkit.MessageBox.Show("Not support FacsimileKeys, please update the license!!", "Warning");
                    }
                    else
                    {
                        // Only the source core receives the key itself. The sink core is told only
                        // the derived UseTestKey below.
                        _Settings.SourceTestKey = (uint)value;
                        if (SourceTE_Core != null)
                        {
                            SourceTE_Core.Set_SourceTestKey((uint)value);
                        }
                        // Key selection 2 turns UseTestKey off on both cores. Every other
                        // selection turns it on. UseTestKey is derived only here, so it stays tied
                        // to SourceTestKey.
                        if (_Settings.SourceTestKey == 2)
                        {
                            _Settings.UseTestKey = 0;
                            if (SinkTE_Core != null)
                            {
                                SinkTE_Core.Set_UseTestKey(0);
                            }
                            if (SourceTE_Core != null)
                            {
                                SourceTE_Core.Set_UseTestKey(0);
                            }
                        }
                        else
                        {
                            _Settings.UseTestKey = 1;
                            if (SinkTE_Core != null)
                            {
                                SinkTE_Core.Set_UseTestKey(1);
                            }
                            if (SourceTE_Core != null)
                            {
                                SourceTE_Core.Set_UseTestKey(1);
                            }
                        }
                        // The summary refresh sits inside the permitted branch, so a refused
                        // selection leaves the summary and report flag as they were.
                        RepeaterModule.SettingInfo(_Settings.GetSettingsInfo(3));
                        RepeaterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                    }
                }
            }

            public enum _E_VPG
            {
                E_NOPE = 0, E_480p, E_720p, E_1080p
            };
            /// <summary>
            /// VPG_EN holds the enum index: E_NOPE is 0, E_480p 1, E_720p 2 and E_1080p 3.
            /// </summary>
            [Description("Internal Video Pattern Generation\r\n" +
                         "E_NOPE: Use external pattern generator\r\n" +
                         "E_480p: Use internal Video Pattern Generation, 480p60Hz\r\n" +
                         "E_720p: Use internal Video Pattern Generation, 720p60Hz\r\n" +
                         "E_1080p: Use internal Video Pattern Generation, 1080p60Hz")]
            [DisplayName("VPG_EN")]
            [Category("Settings")]
            public _E_VPG VPG_EN
            {
                get
                {
                    // After an MHL_HDMI selection the stored value is 1, so this read shows E_480p
                    // and hands the same 1 to both cores.
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_VPG_EN(_Settings.VPG_EN);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_VPG_EN(_Settings.VPG_EN);
                    }
                    return ((_E_VPG)_Settings.VPG_EN);
                }
                // Changing the pattern source invalidates the test equipment's initialisation, as
                // a device change does.
                set
                {
                    // This setter does not look at DEVICE, so E_NOPE can still be chosen with a
                    // non-HDMI device. A value forced by the DEVICE setter lasts only until the
                    // next edit here or the next DEVICE change.
                    _Settings.VPG_EN = (uint)value;
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_VPG_EN((uint)value);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_VPG_EN((uint)value);
                    }
                    RepeaterModule.SetTEInitialized(false);
                    RepeaterModule.SettingInfo(_Settings.GetSettingsInfo(3));
                    RepeaterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }
            /// <summary>
            /// DDC_ClkFreq is in kHz and is sent to both cores, though the description names only
            /// the source.
            /// </summary>
            [Description("DDC output clock freqency for source TE(KHz)")]
            [Category("Settings")]
            [DisplayName("DDC_ClkFreq")]
            public uint DDC_ClkFreq
            {
                get
                {
                    if (SinkTE_Core != null)
                    {
                        // The grid name DDC_ClkFreq maps to the cores' Set_ddc_output_clk call.
                        // The same kHz number goes to the sink first and then to the source.
                        SinkTE_Core.Set_ddc_output_clk(_Settings.DDC_ClkFreq);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_ddc_output_clk(_Settings.DDC_ClkFreq);
                    }
                    return (_Settings.DDC_ClkFreq);
                }
                set
                {
                    // No range check is made here. Zero or any large number is stored and
                    // forwarded exactly as entered.
                    _Settings.DDC_ClkFreq = value;
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_ddc_output_clk(value);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_ddc_output_clk(value);
                    }
                    RepeaterModule.SettingInfo(_Settings.GetSettingsInfo(3));
                    RepeaterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }


            [DisplayName("Not_stop_hdcp_dis_error")]
            [Description("Not stop when detect hdcp disable error")]
            [Category("Settings")]
            public uint Not_stop_hdcp_disable_error
            {
                get
                {
                    if (SinkTE_Core != null)
                    {
                        // Any uint is accepted and forwarded; nothing here limits the value to 0
                        // or 1. The grid shows it under the shorter name Not_stop_hdcp_dis_error.
                        SinkTE_Core.Set_Not_stop_hdcp_disable_error(_Settings.Not_stop_hdcp_disable_error);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_Not_stop_hdcp_disable_error(_Settings.Not_stop_hdcp_disable_error);
                    }
                    return (_Settings.Not_stop_hdcp_disable_error);

                }
                set
                {
                    // Changing this flag leaves TE initialisation as it is. Among all setters in
                    // this class, only DEVICE and VPG_EN clear it.
                    _Settings.Not_stop_hdcp_disable_error = value;
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_Not_stop_hdcp_disable_error(value);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_Not_stop_hdcp_disable_error(value);
                    }
                    RepeaterModule.SettingInfo(_Settings.GetSettingsInfo(3));
                    RepeaterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }


            }

            [Category("Settings")]
            [DisplayName("Authe_Count")]
            [Description("Number of DUT authentication count")]
            public uint Authe_Count
            {

                get
                {
                    if (SinkTE_Core != null)
                    {
                        // The property is named Authe_Count, but the stored field is
                        // TwoXauthe_count. That is the name to follow when tracing the value into
                        // Configure_Settings.
                        SinkTE_Core.Set_Authe_Count(_Settings.TwoXauthe_count);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_Authe_Count(_Settings.TwoXauthe_count);
                    }
                    return (_Settings.TwoXauthe_count);

                }
                set
                {

                    // Zero is accepted and sent unchanged. This class sets no minimum
                    // authentication count.
                    _Settings.TwoXauthe_count = value;
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_Authe_Count(value);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_Authe_Count(value);
                    }
                    RepeaterModule.SettingInfo(_Settings.GetSettingsInfo(3));
                    RepeaterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }

            }

            [Category("Settings")]
            [Description("(ms) HPD pulse width before testing")]
            [DisplayName("HPD_time")]
            public uint HPD_time
            {
                get
                {
                    if (SinkTE_Core != null)
                    {
                        // HPD_time and HPD_time_CTS are separate stored fields with separate core
                        // calls. Editing one leaves the other untouched.
                        SinkTE_Core.Set_HPD_time(_Settings.HPD_time);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_HPD_time(_Settings.HPD_time);
                    }
                    return (_Settings.HPD_time);

                }
                set
                {
                    _Settings.HPD_time = value;
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_HPD_time(value);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_HPD_time(value);
                    }
                    RepeaterModule.SettingInfo(_Settings.GetSettingsInfo(3));
                    RepeaterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }

            }

            [Category("Settings")]
            [Description("(ms) HPD pulse width during testing")]
            [DisplayName("HPD_time_CTS")]
            public uint HPD_time_CTS
            {
                get
                {
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_HPD_time_CTS(_Settings.HPD_time_CTS);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_HPD_time_CTS(_Settings.HPD_time_CTS);
                    }
                    return (_Settings.HPD_time_CTS);

                }
                set
                {
                    // No relation between this width during testing and HPD_time before testing is
                    // enforced. Each is stored and forwarded on its own.
                    _Settings.HPD_time_CTS = value;
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_HPD_time_CTS(value);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_HPD_time_CTS(value);
                    }
                    RepeaterModule.SettingInfo(_Settings.GetSettingsInfo(3));
                    RepeaterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }


            }



            [Description("(ms) (spec 200ms)wait time before sending H' for 1A_11T21 and Stored_km (203)")]
            [DisplayName("H_timeout_11T2")]
            [Category("Settings")]
            public uint H_timeout_11T2
            {
                get
                {
                    if (SinkTE_Core != null)
                    {
                        // The millisecond value goes to the cores unchanged. It is not compared
                        // with the figures in the description, so values above or below them pass
                        // through.
                        SinkTE_Core.Set_H_timeout_11T2(_Settings.H_timeout_11T2);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_H_timeout_11T2(_Settings.H_timeout_11T2);
                    }
                    return (_Settings.H_timeout_11T2);

                }
                set
                {
                    _Settings.H_timeout_11T2 = value;
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_H_timeout_11T2(value);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_H_timeout_11T2(value);
                    }
                    RepeaterModule.SettingInfo(_Settings.GetSettingsInfo(3));
                    RepeaterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }

            }
            [Description("(ms) (spec 1000ms) wait time before sending H' for 1A_11T31 and No_stroed_km (1020)")]
            [DisplayName("H_timeout_11T3")]
            [Category("Settings")]
            public uint H_timeout_11T3
            {
                get
                {
                    if (SinkTE_Core != null)
                    {
                        // H_timeout_11T3 is independent of H_timeout_11T2. Neither setter reads
                        // the other, so their relative sizes are never checked.
                        SinkTE_Core.Set_H_timeout_11T3(_Settings.H_timeout_11T3);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_H_timeout_11T3(_Settings.H_timeout_11T3);
                    }
                    return (_Settings.H_timeout_11T3);

                }
                set
                {
                    _Settings.H_timeout_11T3 = value;
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_H_timeout_11T3(value);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_H_timeout_11T3(value);
                    }
                    RepeaterModule.SettingInfo(_Settings.GetSettingsInfo(3));
                    RepeaterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }

            }


            [Description("(ms) (spec 20ms) wait time before sending L' for 1A_13T21 (21)")]
            [DisplayName("L_timeout_13T2")]
            [Category("Settings")]
            public uint L_timeout_13T2
            {
                get
                {
                    if (SinkTE_Core != null)
                    {
                        // This is the only setting that pushes the L' wait.
                        // LC_Send_L_prime_receive_time further down is a different stored field
                        // with a different core call.
                        SinkTE_Core.Set_L_timeout_13T2(_Settings.L_timeout_13T2);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_L_timeout_13T2(_Settings.L_timeout_13T2);
                    }
                    return (_Settings.L_timeout_13T2);

                }
                set
                {
                    _Settings.L_timeout_13T2 = value;
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_L_timeout_13T2(value);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_L_timeout_13T2(value);
                    }
                    RepeaterModule.SettingInfo(_Settings.GetSettingsInfo(3));
                    RepeaterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }

            }
            [Description("(ms) (spec 3000ms) wait time before sending V' for 1B_02T2(3300)")]
            [Category("Settings")]
            [DisplayName("V_timeout_02T2")]
            public uint V_timeout_02T2
            {
                get
                {
                    if (SinkTE_Core != null)
                    {
                        // A value of 0 is forwarded like any other. How a core treats a zero wait
                        // is not decided in this class.
                        SinkTE_Core.Set_V_timeout_02T2(_Settings.V_timeout_02T2);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_V_timeout_02T2(_Settings.V_timeout_02T2);
                    }
                    return (_Settings.V_timeout_02T2);

                }
                set
                {
                    _Settings.V_timeout_02T2 = value;
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_V_timeout_02T2(value);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_V_timeout_02T2(value);
                    }
                    RepeaterModule.SettingInfo(_Settings.GetSettingsInfo(3));
                    RepeaterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }

            }
            [Description("(ms) (spec 100ms) wait time before sending M' for 1B_10T2(110)")]
            [Category("Settings")]
            [DisplayName("M_timeout_10T2")]
            public uint M_timeout_10T2
            {
                get
                {
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_M_timeout_10T2(_Settings.M_timeout_10T2);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_M_timeout_10T2(_Settings.M_timeout_10T2);
                    }
                    return (_Settings.M_timeout_10T2);

                }
                set
                {
                    // The three steps run in a fixed order: store, push to sink then source, then
                    // refresh the summary. If a core call throws, the stored value has already
                    // changed but the refresh is skipped.
                    _Settings.M_timeout_10T2 = value;
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_M_timeout_10T2(value);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_M_timeout_10T2(value);
                    }
                    RepeaterModule.SettingInfo(_Settings.GetSettingsInfo(3));
                    RepeaterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }

            }

            [Description("(ms) init time, wait time until source send AKE_init after detecting sink connect")]
            [DisplayName("AKE_init_send_time")]
            [Category("Settings")]
            public uint AKE_init_send_time
            {
                get
                {
                    if (SinkTE_Core != null)
                    {
                        // This is the wait before the source sends AKE_init, not the receive
                        // window. AKE_init_receive_time below is a separate field and core call,
                        // and no relation between them is checked.
                        SinkTE_Core.Set_AKE_init_send_time(_Settings.AKE_init_send_time);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_AKE_init_send_time(_Settings.AKE_init_send_time);
                    }
                    return (_Settings.AKE_init_send_time);

                }
                set
                {
                    _Settings.AKE_init_send_time = value;
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_AKE_init_send_time(value);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_AKE_init_send_time(value);
                    }
                    RepeaterModule.SettingInfo(_Settings.GetSettingsInfo(3));
                    RepeaterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }

            }


            [Category("Settings")]
            [DisplayName("HDCP_EN_CLR")]
            [Description("In the sink(TE) side.\r\n" +
                        "  1: TE clears HDCP_EN when TE generates HPD pulse. (default)\r\n" +
                        "  0: TE does not clear HDCP_EN")]
            public uint HDCP_EN_CLR
            {
                get
                {
                    if (SinkTE_Core != null)
                    {
                        // Both cores receive this flag, although the description speaks only of
                        // the sink side. Any uint is forwarded, not only 0 or 1.
                        SinkTE_Core.Set_HDCP_EN_CLR(_Settings.HDCP_EN_CLR);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_HDCP_EN_CLR(_Settings.HDCP_EN_CLR);
                    }
                    return (_Settings.HDCP_EN_CLR);

                }
                set
                {
                    _Settings.HDCP_EN_CLR = value;
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_HDCP_EN_CLR(value);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_HDCP_EN_CLR(value);
                    }
                    RepeaterModule.SettingInfo(_Settings.GetSettingsInfo(3));
                    RepeaterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }


            [DisplayName("AKE_init_receive_time")]
            [Description("(ms) init time, Tx has to send AKE_init within this time parameter")]
            [Category("Settings")]
            public uint AKE_init_receive_time
            {
                get
                {
                    if (SinkTE_Core != null)
                    {
                        // Like the other receive windows that follow, this is a millisecond limit
                        // sent unchanged to both cores, and editing it does not clear TE
                        // initialisation.
                        SinkTE_Core.Set_AKE_init_receive_time(_Settings.AKE_init_receive_time);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_AKE_init_receive_time(_Settings.AKE_init_receive_time);
                    }
                    return (_Settings.AKE_init_receive_time);

                }
                set
                {
                    _Settings.AKE_init_receive_time = value;
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_AKE_init_receive_time(value);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_AKE_init_receive_time(value);
                    }
                    RepeaterModule.SettingInfo(_Settings.GetSettingsInfo(3));
                    RepeaterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }

            }

            [Category("Settings")]
            [Description("(ms) init time, Tx has to send AKE_Stored_km within this time parameter")]
            [DisplayName("AKE_Stored_km_receive_time")]
            public uint AKE_Stored_km_receive_time
            {
                get
                {
                    if (SinkTE_Core != null)
                    {
                        // This is stored and pushed independently of TE_ALLOW_NOT_StoredKm. Making
                        // StoredKm optional does not alter this window, and the reverse also
                        // holds.
                        SinkTE_Core.Set_AKE_Stored_km_receive_time(_Settings.AKE_Stored_km_receive_time);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_AKE_Stored_km_receive_time(_Settings.AKE_Stored_km_receive_time);
                    }
                    return (_Settings.AKE_Stored_km_receive_time);
                }
                set
                {
                    _Settings.AKE_Stored_km_receive_time = value;
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_AKE_Stored_km_receive_time(value);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_AKE_Stored_km_receive_time(value);
                    }
                    RepeaterModule.SettingInfo(_Settings.GetSettingsInfo(3));
                    RepeaterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }

            }

            [Description("(ms) init time, Tx has to send AKE_Send_H_prime within this time parameter")]
            [Category("Settings")]
            [DisplayName("AKE_Send_H_prime_receive_time")]
            public uint AKE_Send_H_prime_receive_time
            {
                get
                {
                    if (SinkTE_Core != null)
                    {
                        // This receive window is separate from H_timeout_11T2 and H_timeout_11T3,
                        // which are their own stored fields. The class makes no comparison between
                        // them.
                        SinkTE_Core.Set_AKE_Send_H_prime_receive_time(_Settings.AKE_Send_H_prime_receive_time);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_AKE_Send_H_prime_receive_time(_Settings.AKE_Send_H_prime_receive_time);
                    }
                    return (_Settings.AKE_Send_H_prime_receive_time);
                }
                set
                {
                    _Settings.AKE_Send_H_prime_receive_time = value;
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_AKE_Send_H_prime_receive_time(value);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_AKE_Send_H_prime_receive_time(value);
                    }
                    RepeaterModule.SettingInfo(_Settings.GetSettingsInfo(3));
                    RepeaterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }

            }

            [DisplayName("LC_Init_receive_time")]
            [Description("(ms) init time, Tx has to send LC_Init within this time parameter")]
            [Category("Settings")]
            public uint LC_Init_receive_time
            {
                get
                {
                    if (SinkTE_Core != null)
                    {
                        // Edits here and in LC_Send_L_prime_receive_time are stored in separate
                        // fields and pushed through separate core calls, both in milliseconds.
                        SinkTE_Core.Set_LC_Init_receive_time(_Settings.LC_Init_receive_time);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_LC_Init_receive_time(_Settings.LC_Init_receive_time);
                    }
                    return (_Settings.LC_Init_receive_time);

                }
                set
                {
                    _Settings.LC_Init_receive_time = value;
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_LC_Init_receive_time(value);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_LC_Init_receive_time(value);
                    }
                    RepeaterModule.SettingInfo(_Settings.GetSettingsInfo(3));
                    RepeaterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }

            }

            [Description("(ms) init time, Tx has to send LC_Send_L_prime_receive_time within this time parameter")]
            [DisplayName("LC_Send_L_prime_receive_time")]
            [Category("Settings")]
            public uint LC_Send_L_prime_receive_time
            {
                get
                {
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_LC_Send_L_prime_receive_time(_Settings.LC_Send_L_prime_receive_time);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_LC_Send_L_prime_receive_time(_Settings.LC_Send_L_prime_receive_time);
                    }
                    return (_Settings.LC_Send_L_prime_receive_time);
                }
                set
                {
                    // Zero and large values pass through unchanged. The summary refresh afterwards
                    // picks up the new number from _Settings.
                    _Settings.LC_Send_L_prime_receive_time = value;
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_LC_Send_L_prime_receive_time(value);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_LC_Send_L_prime_receive_time(value);
                    }
                    RepeaterModule.SettingInfo(_Settings.GetSettingsInfo(3));
                    RepeaterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }

            }


            [DisplayName("SKE_Send_Eks_receive_time")]
            [Category("Settings")]
            [Description("(ms) init time, Tx has to send SKE_Send_Eks within this time parameter")]
            public uint SKE_Send_Eks_receive_time
            {
                get
                {
                    if (SinkTE_Core != null)
                    {
                        // Like the other receive windows, changing this does not clear TE
                        // initialisation. Only the stored value, both cores and the summary
                        // change.
                        SinkTE_Core.Set_SKE_Send_Eks_receive_time(_Settings.SKE_Send_Eks_receive_time);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_SKE_Send_Eks_receive_time(_Settings.SKE_Send_Eks_receive_time);
                    }
                    return (_Settings.SKE_Send_Eks_receive_time);
                }
                set
                {
                    _Settings.SKE_Send_Eks_receive_time = value;
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_SKE_Send_Eks_receive_time(value);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_SKE_Send_Eks_receive_time(value);
                    }
                    RepeaterModule.SettingInfo(_Settings.GetSettingsInfo(3));
                    RepeaterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }

            }

            [DisplayName("AUTH_done_time")]
            [Description("(ms) done time, wait time after source goes to AUTH_done")]
            [Category("Settings")]
            public uint AUTH_done_time
            {
                get
                {
                    if (SinkTE_Core != null)
                    {
                        // The number is in milliseconds, per the description, and is sent to both
                        // cores with no conversion or bound.
                        SinkTE_Core.Set_AUTH_done_time(_Settings.AUTH_done_time);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_AUTH_done_time(_Settings.AUTH_done_time);
                    }
                    return (_Settings.AUTH_done_time);

                }
                set
                {
                    _Settings.AUTH_done_time = value;
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_AUTH_done_time(value);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_AUTH_done_time(value);
                    }
                    RepeaterModule.SettingInfo(_Settings.GetSettingsInfo(3));
                    RepeaterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }

            }

            /// <summary>
            /// Zero disables the DDC address trigger. Any other value is the address to capture.
            /// </summary>
            [Description("trig logic capture the setted address is detected over DDC line\r\n" +
                         "0: Not capture\r\n" +
                         "N: Capture the address (0x70)")]
            [Category("Settings")]
            [DisplayName("trig_ddc_addr")]
            public uint trig_ddc_addr
            {
                get
                {
                    if (SinkTE_Core != null)
                    {
                        // The address in the description, 0x70, is 112 when written as a decimal
                        // uint. Both cores receive the same address, and 0 is forwarded like any
                        // other value.
                        SinkTE_Core.Set_trig_ddc_addr(_Settings.trig_ddc_addr);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_trig_ddc_addr(_Settings.trig_ddc_addr);
                    }
                    return (_Settings.trig_ddc_addr);

                }
                set
                {
                    _Settings.trig_ddc_addr = value;
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_trig_ddc_addr(value);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_trig_ddc_addr(value);
                    }
                    RepeaterModule.SettingInfo(_Settings.GetSettingsInfo(3));
                    RepeaterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }

            }


            [DisplayName("ddc_time_out")]
            [Description("(ms) DDC time out")]
            [Category("Settings")]
            public uint ddc_time_out
            {
                get
                {
                    if (SinkTE_Core != null)
                    {
                        // This is sent to both cores as is. It is independent of DDC_ClkFreq, and
                        // no check ties the timeout to the clock rate.
                        SinkTE_Core.Set_ddc_time_out(_Settings.ddc_time_out);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_ddc_time_out(_Settings.ddc_time_out);
                    }
                    return (_Settings.ddc_time_out);
                }
                set
                {
                    _Settings.ddc_time_out = value;
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_ddc_time_out(value);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_ddc_time_out(value);
                    }
                    RepeaterModule.SettingInfo(_Settings.GetSettingsInfo(3));
                    RepeaterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }

            }

            [Category("Settings")]
            [DisplayName("hdcp_dis_time_out")]
            [Description("(ms) HDCP disable within \"hdcp_dis_time_out\"")]
            public uint hdcp_dis_time_out
            {
                get
                {
                    if (SinkTE_Core != null)
                    {
                        // This is related to Not_stop_hdcp_disable_error only by topic. The two
                        // are stored and pushed separately, and neither setter reads the other.
                        SinkTE_Core.Set_hdcp_dis_time_out(_Settings.hdcp_dis_time_out);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_hdcp_dis_time_out(_Settings.hdcp_dis_time_out);
                    }
                    return (_Settings.hdcp_dis_time_out);

                }
                set
                {
                    _Settings.hdcp_dis_time_out = value;
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_hdcp_dis_time_out(value);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_hdcp_dis_time_out(value);
                    }
                    RepeaterModule.SettingInfo(_Settings.GetSettingsInfo(3));
                    RepeaterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }

            }

            [Description("(ms) Message time out")]
            [DisplayName("time_out")]
            [Category("Settings")]
            public uint time_out
            {
                get
                {
                    if (SinkTE_Core != null)
                    {
                        // This is the general message timeout. The named waits above are separate
                        // fields, so changing this one leaves them as they are.
                        SinkTE_Core.Set_time_out(_Settings.time_out);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_time_out(_Settings.time_out);
                    }
                    return (_Settings.time_out);
                }
                set
                {
                    _Settings.time_out = value;
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_time_out(value);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_time_out(value);
                    }
                    RepeaterModule.SettingInfo(_Settings.GetSettingsInfo(3));
                    RepeaterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }


            }

            [DisplayName("side_time_out")]
            [Category("Settings")]
            [Description("(ms) Side TE has to clear done bit if it is set")]
            public uint side_time_out
            {

                get
                {
                    if (SinkTE_Core != null)
                    {
                        // Forwarded to both cores, the sink first. The description names a side
                        // TE, but no side is chosen here: both receive the value.
                        SinkTE_Core.Set_side_time_out(_Settings.side_time_out);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_side_time_out(_Settings.side_time_out);
                    }
                    return (_Settings.side_time_out);

                }
                set
                {
                    _Settings.side_time_out = value;
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_side_time_out(value);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_side_time_out(value);
                    }
                    RepeaterModule.SettingInfo(_Settings.GetSettingsInfo(3));
                    RepeaterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }

            }



            [DisplayName("rand_gen")]
            [Category("Settings")]
            [Description("1: Enable, 0: Debug mode(use static value)")]
            public uint rand_gen
            {

                get
                {
                    if (SinkTE_Core != null)
                    {
                        // Only 1 and 0 are described, but any uint is stored and forwarded. Per
                        // the description, 0 is the debug setting with static values.
                        SinkTE_Core.Set_rand_gen(_Settings.rand_gen);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_rand_gen(_Settings.rand_gen);
                    }
                    return (_Settings.rand_gen);

                }
                set
                {

                    _Settings.rand_gen = value;
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_rand_gen(value);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_rand_gen(value);
                    }
                    RepeaterModule.SettingInfo(_Settings.GetSettingsInfo(3));
                    RepeaterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }

            }


            [DisplayName("verbose")]
            [Description("(ms) done time, wait time after source goes to AUTH_done")]
            [Category("Settings")]
            public uint verbose
            {
                get
                {
                    if (SinkTE_Core != null)
                    {
                        // Stored and forwarded like the other flags. The interim output level is a
                        // separate setting, interim_verbose, and neither reads the other.
                        SinkTE_Core.Set_verbose(_Settings.verbose);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_verbose(_Settings.verbose);
                    }
                    return (_Settings.verbose);

                }
                set
                {
                    _Settings.verbose = value;
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_verbose(value);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_verbose(value);
                    }
                    RepeaterModule.SettingInfo(_Settings.GetSettingsInfo(3));
                    RepeaterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }


            }

            /// <summary>
            /// Zero turns interim output off. N prints N interim results per line.
            /// </summary>
            [Description("0: Not print interim result\r\n" +
                         "N: Print N interim results per each line\r\n" +
                         "(Recommend: do not use, if you really want to see the interim result, then set as 16)")]
            [DisplayName("interim_verbose")]
            [Category("Settings")]
            public uint interim_verbose
            {
                get
                {
                    if (SinkTE_Core != null)
                    {
                        // Example from the description: 16 prints sixteen interim results per
                        // line, and 0 prints none. Both cores receive the same number.
                        SinkTE_Core.Set_interim_verbose(_Settings.interim_verbose);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_interim_verbose(_Settings.interim_verbose);
                    }
                    return (_Settings.interim_verbose);
                }
                set
                {
                    _Settings.interim_verbose = value;
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_interim_verbose(value);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_interim_verbose(value);
                    }
                    RepeaterModule.SettingInfo(_Settings.GetSettingsInfo(3));
                    RepeaterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }
            }




            [Description("REQUTH_REQ\r\n" +
                        "1: (Old way, this is just for Sydney)\r\n" +
                        "  REAUTH_REQ bit will be reset right after DDC master read out RxStatus Register\r\n" +
                        "0: (Spec)\r\n" +
                        "  This value will be reset by the HDCP Receiver on every new authentication initiated by the AKE_Init message.")]
            [Category("Settings")]
            [DisplayName("REAUTH_REQ_OLD")]
            public uint REAUTH_REQ_OLD
            {
                get
                {
                    if (SinkTE_Core != null)
                    {
                        // Both cores receive the flag. Per the description, 0 is the per-spec
                        // behaviour and 1 resets the bit after RxStatus is read; other values are
                        // passed through unchecked.
                        SinkTE_Core.Set_REAUTH_REQ_OLD(_Settings.REAUTH_REQ_OLD);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_REAUTH_REQ_OLD(_Settings.REAUTH_REQ_OLD);
                    }
                    return (_Settings.REAUTH_REQ_OLD);
                }
                set
                {
                    _Settings.REAUTH_REQ_OLD = value;
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_REAUTH_REQ_OLD(value);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_REAUTH_REQ_OLD(value);
                    }
                    RepeaterModule.SettingInfo(_Settings.GetSettingsInfo(3));
                    RepeaterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }

            }


            /// <summary>
            /// Zero means StoredKm is required. One makes it optional.
            /// </summary>
            [Description("0: StoredKm has to be implemented\r\n" +
                         "1: StoredKm is optional feature")]
            [Category("Settings")]
            [DisplayName("ALLOW_NOT_StoredKm")]
            public uint TE_ALLOW_NOT_StoredKm
            {
                get
                {
                    if (SinkTE_Core != null)
                    {
                        // The grid shows ALLOW_NOT_StoredKm. The TE_ prefix appears only on the
                        // property, the stored field and the core setter.
                        SinkTE_Core.Set_TE_ALLOW_NOT_StoredKm(_Settings.TE_ALLOW_NOT_StoredKm);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_TE_ALLOW_NOT_StoredKm(_Settings.TE_ALLOW_NOT_StoredKm);
                    }
                    return (_Settings.TE_ALLOW_NOT_StoredKm);
                }
                set
                {
                    _Settings.TE_ALLOW_NOT_StoredKm = value;
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_TE_ALLOW_NOT_StoredKm(value);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_TE_ALLOW_NOT_StoredKm(value);
                    }
                    RepeaterModule.SettingInfo(_Settings.GetSettingsInfo(3));
                    RepeaterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }

            }


            /// <summary>
            /// These display names begin with a digit, which a C# identifier cannot, so the
            /// properties carry a TE_ prefix instead. Each depth and count is stored separately,
            /// and no check ties a cascade depth to its device count.
            /// </summary>
            [DisplayName("1B_CASCADE_DEPTH")]
            [Category("Settings")]
            [Description("Configuration TE")]
            public uint TE_1B_CASCADE_DEPTH
            {
                get
                {

                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_TE_1B_CASCADE_DEPTH(_Settings.TE_1B_CASCADE_DEPTH);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_TE_1B_CASCADE_DEPTH(_Settings.TE_1B_CASCADE_DEPTH);
                    }
                    return (_Settings.TE_1B_CASCADE_DEPTH);
                }
                set
                {
                    _Settings.TE_1B_CASCADE_DEPTH = value;
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_TE_1B_CASCADE_DEPTH(value);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_TE_1B_CASCADE_DEPTH(value);
                    }
                    RepeaterModule.SettingInfo(_Settings.GetSettingsInfo(3));
                    RepeaterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }

            }


            [DisplayName("1B_DEVICE_COUNT")]
            [Category("Settings")]
            [Description("Configuration TE")]
            public uint TE_1B_DEVICE_COUNT
            {
                get
                {
                    if (SinkTE_Core != null)
                    {
                        // Zero is accepted; the class sets no bound on the count.
                        SinkTE_Core.Set_TE_1B_DEVICE_COUNT(_Settings.TE_1B_DEVICE_COUNT);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_TE_1B_DEVICE_COUNT(_Settings.TE_1B_DEVICE_COUNT);
                    }
                    return (_Settings.TE_1B_DEVICE_COUNT);
                }
                set
                {
                    _Settings.TE_1B_DEVICE_COUNT = value;
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_TE_1B_DEVICE_COUNT(value);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_TE_1B_DEVICE_COUNT(value);
                    }
                    RepeaterModule.SettingInfo(_Settings.GetSettingsInfo(3));
                    RepeaterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }

            }



            [DisplayName("3B_CASCADE_DEPTH")]
            [Category("Settings")]
            [Description("Configuration TE")]
            public uint TE_3B_CASCADE_DEPTH
            {
                get
                {
                    if (SinkTE_Core != null)
                    {
                        // The 3B pair has its own stored fields and core calls, separate from the
                        // 1B pair, so editing one group leaves the other untouched.
                        SinkTE_Core.Set_TE_3B_CASCADE_DEPTH(_Settings.TE_3B_CASCADE_DEPTH);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_TE_3B_CASCADE_DEPTH(_Settings.TE_3B_CASCADE_DEPTH);
                    }
                    return (_Settings.TE_3B_CASCADE_DEPTH);
                }
                set
                {
                    _Settings.TE_3B_CASCADE_DEPTH = value;
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_TE_3B_CASCADE_DEPTH(value);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_TE_3B_CASCADE_DEPTH(value);
                    }
                    RepeaterModule.SettingInfo(_Settings.GetSettingsInfo(3));
                    RepeaterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }

            }


            [DisplayName("3B_DEVICE_COUNT")]
            [Category("Settings")]
            [Description("Configuration TE")]
            public uint TE_3B_DEVICE_COUNT
            {
                get
                {
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_TE_3B_DEVICE_COUNT(_Settings.TE_3B_DEVICE_COUNT);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_TE_3B_DEVICE_COUNT(_Settings.TE_3B_DEVICE_COUNT);
                    }
                    return (_Settings.TE_3B_DEVICE_COUNT);
                }
                set
                {
                    _Settings.TE_3B_DEVICE_COUNT = value;
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_TE_3B_DEVICE_COUNT(value);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_TE_3B_DEVICE_COUNT(value);
                    }
                    RepeaterModule.SettingInfo(_Settings.GetSettingsInfo(3));
                    RepeaterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }

            }



            [DisplayName("3C11_CASCADE_DEPTH")]
            [Category("Settings")]
            [Description("Configuration TE")]
            public uint TE_3C11_CASCADE_DEPTH
            {
                get
                {
                    if (SinkTE_Core != null)
                    {
                        // The 3C11 and 3C12 pairs are likewise independent. Each property reaches
                        // only its own stored field and its own core setter.
                        SinkTE_Core.Set_TE_3C11_CASCADE_DEPTH(_Settings.TE_3C11_CASCADE_DEPTH);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_TE_3C11_CASCADE_DEPTH(_Settings.TE_3C11_CASCADE_DEPTH);
                    }
                    return (_Settings.TE_3C11_CASCADE_DEPTH);
                }
                set
                {
                    _Settings.TE_3C11_CASCADE_DEPTH = value;
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_TE_3C11_CASCADE_DEPTH(value);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_TE_3C11_CASCADE_DEPTH(value);
                    }
                    RepeaterModule.SettingInfo(_Settings.GetSettingsInfo(3));
                    RepeaterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }

            }


            [DisplayName("3C11_DEVICE_COUNT")]
            [Category("Settings")]
            [Description("Configuration TE")]
            public uint TE_3C11_DEVICE_COUNT
            {
                get
                {
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_TE_3C11_DEVICE_COUNT(_Settings.TE_3C11_DEVICE_COUNT);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_TE_3C11_DEVICE_COUNT(_Settings.TE_3C11_DEVICE_COUNT);
                    }
                    return (_Settings.TE_3C11_DEVICE_COUNT);
                }
                set
                {
                    _Settings.TE_3C11_DEVICE_COUNT = value;
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_TE_3C11_DEVICE_COUNT(value);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_TE_3C11_DEVICE_COUNT(value);
                    }
                    RepeaterModule.SettingInfo(_Settings.GetSettingsInfo(3));
                    RepeaterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }

            }



            [DisplayName("3C12_CASCADE_DEPTH")]
            [Category("Settings")]
            [Description("Configuration TE")]
            public uint TE_3C12_CASCADE_DEPTH
            {
                get
                {
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_TE_3C12_CASCADE_DEPTH(_Settings.TE_3C12_CASCADE_DEPTH);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_TE_3C12_CASCADE_DEPTH(_Settings.TE_3C12_CASCADE_DEPTH);
                    }
                    return (_Settings.TE_3C12_CASCADE_DEPTH);
                }
                set
                {
                    _Settings.TE_3C12_CASCADE_DEPTH = value;
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_TE_3C12_CASCADE_DEPTH(value);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_TE_3C12_CASCADE_DEPTH(value);
                    }
                    RepeaterModule.SettingInfo(_Settings.GetSettingsInfo(3));
                    RepeaterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }

            }


            [DisplayName("3C12_DEVICE_COUNT")]
            [Category("Settings")]
            [Description("Configuration TE")]
            public uint TE_3C12_DEVICE_COUNT
            {
                get
                {
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_TE_3C12_DEVICE_COUNT(_Settings.TE_3C12_DEVICE_COUNT);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_TE_3C12_DEVICE_COUNT(_Settings.TE_3C12_DEVICE_COUNT);
                    }
                    return (_Settings.TE_3C12_DEVICE_COUNT);
                }
                set
                {
                    _Settings.TE_3C12_DEVICE_COUNT = value;
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_TE_3C12_DEVICE_COUNT(value);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_TE_3C12_DEVICE_COUNT(value);
                    }
                    RepeaterModule.SettingInfo(_Settings.GetSettingsInfo(3));
                    RepeaterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }

            }

            /// <summary>
            /// In this class 3C18 has only a device count and 3C19 only a cascade depth. Each is
            /// set without a partner value.
            /// </summary>
            [DisplayName("3C18_DEVICE_COUNT")]
            [Category("Settings")]
            [Description("Configuration TE")]
            public uint TE_3C18_DEVICE_COUNT
            {
                get
                {
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_TE_3C18_DEVICE_COUNT(_Settings.TE_3C18_DEVICE_COUNT);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_TE_3C18_DEVICE_COUNT(_Settings.TE_3C18_DEVICE_COUNT);
                    }
                    return (_Settings.TE_3C18_DEVICE_COUNT);
                }
                set
                {
                    _Settings.TE_3C18_DEVICE_COUNT = value;
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_TE_3C18_DEVICE_COUNT(value);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_TE_3C18_DEVICE_COUNT(value);
                    }
                    RepeaterModule.SettingInfo(_Settings.GetSettingsInfo(3));
                    RepeaterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }

            }



            [DisplayName("3C19_CASCADE_DEPTH")]
            [Category("Settings")]
            [Description("Configuration TE")]
            public uint TE_3C19_CASCADE_DEPTH
            {
                get
                {
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_TE_3C19_CASCADE_DEPTH(_Settings.TE_3C19_CASCADE_DEPTH);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_TE_3C19_CASCADE_DEPTH(_Settings.TE_3C19_CASCADE_DEPTH);
                    }
                    return (_Settings.TE_3C19_CASCADE_DEPTH);
                }
                set
                {
                    _Settings.TE_3C19_CASCADE_DEPTH = value;
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.Set_TE_3C19_CASCADE_DEPTH(value);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.Set_TE_3C19_CASCADE_DEPTH(value);
                    }
                    RepeaterModule.SettingInfo(_Settings.GetSettingsInfo(3));
                    RepeaterModule.SetIsGenerateReport(_Settings.IsGenerateReport());
                }

            }

            [Description("")]
            [DisplayName("Company Name")]
            [Category("CDF")]
            public string CompanyName
            {
                // The CDF fields are read only from the sink core and are not kept in
                // Configure_Settings. Their values live only in the cores, and with no sink core
                // they show as null.
                get
                {
                    if (SinkTE_Core != null)
                        return (SinkTE_Core.GetCompanyName());
                    else
                        return null;
                }
                // The write goes to both cores, so the sink and source reports carry the same CDF
                // data.
                set
                {
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.SetCompanyName(value);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.SetCompanyName(value);
                    }
                }
            }
            [DisplayName("Device Type")]
            [Category("CDF")]
            [Description("")]
            public string DeviceType
            {
                // Example: with only a source core present, a write reaches the source, but this
                // getter shows null because it reads the sink alone.
                get
                {
                    if (SinkTE_Core != null)
                        return (SinkTE_Core.GetDeviceType());
                    else
                        return null;
                }
                set
                {
                    // The CDF setters do not refresh the settings summary or report flag, unlike
                    // the synced settings above.
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.SetDeviceType(value);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.SetDeviceType(value);
                    }
                }
            }
            [Description("")]
            [DisplayName("Product Model#")]
            [Category("CDF")]
            public string ProductModelNumber
            {
                get
                {
                    if (SinkTE_Core != null)
                        return (SinkTE_Core.GetProductModelNumber());
                    else
                        return null;
                }
                set
                {
                    // The string is passed exactly as entered, null included. No trimming or
                    // length check is done here.
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.SetProductModelNumber(value);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.SetProductModelNumber(value);
                    }
                }
            }
            [Description("")]
            [DisplayName("Product Description")]
            [Category("CDF")]
            public string ProductDescription
            {
                get
                {
                    // Revert restores Configure_Settings, which does not hold these strings. After
                    // the re-bind, this getter shows whatever the sink core then reports.
                    if (SinkTE_Core != null)
                        return (SinkTE_Core.GetProductDescription());
                    else
                        return null;
                }
                set
                {
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.SetProductDescription(value);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.SetProductDescription(value);
                    }
                }
            }
            [Description("")]
            [DisplayName("SW/FW Revision")]
            [Category("CDF")]
            public string SWFWRevision
            {
                get
                {
                    // This is separate from SW_VERSION and TE_VERSION, which come from the stored
                    // settings. This string comes only from the sink core.
                    if (SinkTE_Core != null)
                        return (SinkTE_Core.GetSWFWRevision());
                    else
                        return null;
                }
                set
                {
                    if (SinkTE_Core != null)
                    {
                        SinkTE_Core.SetSWFWRevision(value);
                    }
                    if (SourceTE_Core != null)
                    {
                        SourceTE_Core.SetSWFWRevision(value);
                    }
                }
            }
        }

        /// <summary>
        /// This is the start entry point. It checks the licence for the device set on the sink
        /// core, makes sure the log folder is usable, and then starts one source thread and one
        /// sink thread.
        /// </summary>
        public static void StartTestClick()
        {

            // Permissions are read once, and both device checks test bits of this same value.
            UInt32 permissions = RepeaterModule.GetPermissions();
            // The device and version are read back from the sink core as strings, so the check
            // follows whatever the core currently holds.
            string device = RepeaterModule.Get_TECore("sink").Get_DEVICE();
            string version = RepeaterModule.Get_TECore("sink").Get_VERSION();
            // Example: with device "HDMI" and permissions 0x00800000, bit 23 is set and the check
            // passes. With 0x00400000 only an MHL run would pass, so HDMI shows the warning and
            // returns.
            if (device == "MHL")
            {
                // Bit 22 of the permissions is needed for MHL and bit 23 for HDMI. 1 << 22 is
                // 0x00400000 and 1 << 23 is 0x00800000. A device string other than these two skips
                // the licence check.
                if ((permissions & 0x1 << 22) == 0)
                {
                    //no permission
                    Xceed.Wpf.Toolkit.MessageBox.Show("Not support MHL3 test, please update the license!!", "Warning");
                    // Returning here starts nothing. The garbage collection, the directory check
                    // and both threads are all skipped.
                    return;
                }

            }
            else if (device == "HDMI")
            {
                if ((permissions & 0x1 << 23) == 0)
                {
                    //no permission
                    Xceed.Wpf.Toolkit.MessageBox.Show("Not support HDMI test, please update the license!!", "Warning");
                    return;
                }
            }


            // A full collection is forced, and pending finalizers run, before new threads are
            // started, so objects left from an earlier run are finalised first.
            System.GC.Collect();

            System.GC.WaitForPendingFinalizers();


            // A true result stops the start here, before any thread is created.
            if (RepeaterModule.CheckExistDirectory())
                return;



            // A new source thread is created only if there is none or the last one has ended.
            // Background threads are used so they do not keep the process alive at exit; their
            // state carries the Background flag beside the others, so each flag is tested alone.
            if (source_thrd == null || (source_thrd.ThreadState & ThreadState.Stopped) != 0 || (source_thrd.ThreadState & ThreadState.Aborted) != 0)
            {
                // Example: an earlier source thread that has finished reports Stopped and
                // Background, so the Stopped test passes and a new thread replaces it. One still
                // running reports Background alone, fails both tests, and falls through to the
                // warning.
                source_thrd = new Thread(SourceThreadFunc);
                source_thrd.IsBackground = true;
                source_thrd.Start();
            }
            else if ((source_thrd.ThreadState & ThreadState.Background) != 0)
            {
                // Every thread created above is a background thread, so a live one carries the
                // Background flag and reaches this warning. The existing thread is left running
                // and is not replaced.
                Xceed.Wpf.Toolkit.MessageBox.Show("Repeater Source BackThread is still running, pleas abort it first!!", "Warning");
            }

            // The sink thread is handled on its own, so a running source thread does not stop a
            // sink thread from starting, and the reverse.
            if (sink_thrd == null || (sink_thrd.ThreadState & ThreadState.Stopped) != 0 || (sink_thrd.ThreadState & ThreadState.Aborted) != 0)
            {
                // The sink thread starts after the source thread. The two then run concurrently,
                // and this method returns without waiting for either.
                sink_thrd = new Thread(SinkThreadFunc);
                sink_thrd.IsBackground = true;
                sink_thrd.Start();
            }
            else if ((sink_thrd.ThreadState & ThreadState.Background) != 0)
            {
                Xceed.Wpf.Toolkit.MessageBox.Show("Repeater Sink BackThread is still running, pleas abort it first!!", "Warning");
            }
            return;
        }
        /// <summary>
        /// The button object is handed straight to the module; this class keeps no reference to it.
        /// </summary>
        public static void SetStartButtonHandler(object StartButton)
        {
            RepeaterModule.SetStartButtonHandler(StartButton);
        }
        /// <summary>
        /// A null log window is ignored, so an existing handler is not replaced with null.
        /// </summary>
        private static void SetLogHandler(object LogWin, object LogExWin = null)
        {
            if (LogWin != null)
            {
                RepeaterModule.SetLogHandler(LogWin, LogExWin);
            }
            return;
        }
        /// <summary>
        /// Runs the source side on the thread started in StartTestClick. It passes "sink" and 0,
        /// and what those arguments mean is decided by run_repeater_source.
        /// </summary>
        public static void SourceThreadFunc()
        {
            RepeaterModule.run_repeater_source("sink", 0);
        }

        /// <summary>
        /// Mirrors SourceThreadFunc: the sink side passes "source" and 0 to run_repeater_sink.
        /// </summary>
        public static void SinkThreadFunc()
        {
            RepeaterModule.run_repeater_sink("source", 0);
        }

        /// <summary>
        /// These thread references are static, so a new HomeView still sees threads started from an
        /// earlier view.
        /// </summary>
        private static Thread source_thrd = null;
        /// <summary>
        /// No lock guards either field. Both are read and replaced only inside StartTestClick.
        /// </summary>
        private static Thread sink_thrd = null;

        /// <summary>
        /// The defaults are restored in the shared Configure_Settings object. Setting
        /// SelectedObject to null and back forces the grid to re-read every property, which shows
        /// the defaults and, through the getters, pushes them to both cores.
        /// </summary>
        private void RevertEventHandler(object sender, ExecutedRoutedEventArgs e)
        {
            HomeView.Settings settings = _propertyGrid.SelectedObject as HomeView.Settings;
            Configure_Settings setting = settings.Get_ConfSettings();
            // If the selected object is not a Settings instance, the cast gives null and the call
            // on the next line throws before this check is reached.
            if (setting != null)
            {
                setting.RevertToDef();
                _propertyGrid.SelectedObject = null;
                _propertyGrid.SelectedObject = settings;
            }
        }
        private void SetLogPath_Click(object sender, RoutedEventArgs e)
        {
            var folderBrowserDialog = new FolderBrowserDialog();

            // If the grid does not hold a Settings instance, the cast gives null and the next line
            // throws.
            HomeView.Settings settings = _propertyGrid.SelectedObject as HomeView.Settings;
            // The dialog opens at the current log folder. With no sink core that path is null.
            folderBrowserDialog.SelectedPath = settings.LogPath;

            // Any result other than Cancel is applied. The LogPath setter still ignores a folder
            // that does not exist.
            if (folderBrowserDialog.ShowDialog() != System.Windows.Forms.DialogResult.Cancel)
            {
                // This runs the LogPath setter, which writes the registry and the cores when the
                // folder exists. The re-bind below then runs the getter, which reads the registry
                // again and pushes the folder a second time.
                settings.LogPath = folderBrowserDialog.SelectedPath;

                // The grid is re-bound so it shows the path as the cores now report it.
                _propertyGrid.SelectedObject = null;
                _propertyGrid.SelectedObject = settings;
            }

            return;
        }

        private void OpenLog_Click(object sender, RoutedEventArgs e)
        {

            // The core is fetched from the module at click time, not taken from the Settings
            // object. This opens the folder of whichever sink core the module returns now.
            hdcp2xTE_core tecore = RepeaterModule.Get_TECore("sink");
            if (tecore != null)
            {
                // The path is quoted so that a folder with spaces opens as one argument to
                // explorer.
                System.Diagnostics.Process.Start("explorer.exe", "\"" + tecore.GetLogPath() + "\"");

            }
        }



    }


}
