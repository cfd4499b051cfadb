using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Database
{
    /// <summary>
    /// The tester's settings, shared by the HomeViews of all modules. Every view builds a new
    /// instance, so the values live in Configure_Settings.txt beside the program (one key=value a
    /// line), written on each change and read by the next instance; without the file the defaults
    /// hold. set 0 = the HDCP 2.x modules, 1 = the HDCP 1.x modules.
    /// </summary>
    public class Configure_Settings
    {
        private static readonly string SettingsFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configure_Settings.txt");

        private static readonly Dictionary<string, string> Defaults = new Dictionary<string, string>
        {
            { "TE_VERSION", "" }, { "DEVICE", "0" }, { "VERSION", "0" }, { "Repeat_Times", "1" }, { "TimerCount", "60" },
            { "UseTestKey", "0" }, { "SourceTestKey", "2" }, { "VPG_EN", "0" }, { "DDC_ClkFreq", "100" },
            { "Not_stop_hdcp_disable_error", "0" }, { "TwoXauthe_count", "1" }, { "HPD_time", "1000" }, { "HPD_time_CTS", "100" },
            { "H_timeout_11T2", "203" }, { "H_timeout_11T3", "1020" }, { "L_timeout_13T2", "21" }, { "V_timeout_02T2", "3300" },
            { "M_timeout_10T2", "110" }, { "AKE_init_send_time", "100" }, { "HDCP_EN_CLR", "1" }, { "AKE_init_receive_time", "3000" },
            { "AKE_Stored_km_receive_time", "1000" }, { "AKE_Send_H_prime_receive_time", "1000" }, { "LC_Init_receive_time", "1000" },
            { "LC_Send_L_prime_receive_time", "20" }, { "SKE_Send_Eks_receive_time", "1000" }, { "AUTH_done_time", "1000" },
            { "trig_ddc_addr", "0" }, { "ddc_time_out", "1000" }, { "hdcp_dis_time_out", "1000" }, { "time_out", "5000" },
            { "side_time_out", "1000" }, { "rand_gen", "1" }, { "verbose", "0" }, { "interim_verbose", "0" },
            { "REAUTH_REQ_OLD", "0" }, { "TE_ALLOW_NOT_StoredKm", "0" }, { "TE_1B_CASCADE_DEPTH", "1" }, { "TE_1B_DEVICE_COUNT", "1" },
            { "TE_3B_CASCADE_DEPTH", "1" }, { "TE_3B_DEVICE_COUNT", "1" }, { "TE_3C11_CASCADE_DEPTH", "1" }, { "TE_3C11_DEVICE_COUNT", "1" },
            { "TE_3C12_CASCADE_DEPTH", "1" }, { "TE_3C12_DEVICE_COUNT", "1" }, { "TE_3C18_DEVICE_COUNT", "31" }, { "TE_3C19_CASCADE_DEPTH", "4" },
            { "OneXRepeat_Times", "1" }, { "OneXTimerCount", "60" }, { "OneXmax_ksv", "127" }, { "OneXauthe_count", "1" },
            { "OneXHPD_time", "100" }, { "OneXmonitor_pattern", "0" }, { "OneXcp_edid_hpd", "0" }, { "GenerateReport", "1" },
            { "OneXsink_1_1_feature_supported", "0" }, { "OneXsink_manual_hpd_supported", "0" }, { "OneXDEVICE", "0" },
        };

        // The settings each HomeView shows, in its order: GetSettingsInfo(1) Transmitter, (2) Receiver,
        // (3) Repeater; the 1.x set lists its own, the repeater's with two more.
        private static readonly string[] TransmitterInfo = { "TE_VERSION", "SW_VERSION", "DEVICE", "VERSION", "Repeat_Times", "TimerCount",
            "UseTestKey", "HPD_time", "HPD_time_CTS", "Not_stop_hdcp_disable_error", "HDCP_EN_CLR", "H_timeout_11T2", "H_timeout_11T3",
            "L_timeout_13T2", "V_timeout_02T2", "M_timeout_10T2", "AKE_init_receive_time", "AKE_Stored_km_receive_time",
            "AKE_Send_H_prime_receive_time", "LC_Init_receive_time", "SKE_Send_Eks_receive_time", "AUTH_done_time", "trig_ddc_addr",
            "ddc_time_out", "hdcp_dis_time_out", "time_out", "side_time_out", "TwoXauthe_count", "rand_gen", "verbose", "interim_verbose",
            "REAUTH_REQ_OLD", "TE_ALLOW_NOT_StoredKm", "TE_1B_CASCADE_DEPTH", "TE_1B_DEVICE_COUNT" };
        private static readonly string[] ReceiverInfo = { "TE_VERSION", "SW_VERSION", "DEVICE", "VERSION", "Repeat_Times", "TimerCount",
            "SourceTestKey", "UseTestKey", "VPG_EN", "DDC_ClkFreq", "Not_stop_hdcp_disable_error", "AKE_init_send_time",
            "LC_Send_L_prime_receive_time", "AUTH_done_time", "trig_ddc_addr", "ddc_time_out", "hdcp_dis_time_out", "time_out", "rand_gen",
            "verbose", "interim_verbose" };
        private static readonly string[] RepeaterInfo = { "TE_VERSION", "SW_VERSION", "DEVICE", "VERSION", "Repeat_Times", "TimerCount",
            "SourceTestKey", "UseTestKey", "VPG_EN", "DDC_ClkFreq", "Not_stop_hdcp_disable_error", "TwoXauthe_count", "HPD_time",
            "HPD_time_CTS", "H_timeout_11T2", "H_timeout_11T3", "L_timeout_13T2", "V_timeout_02T2", "M_timeout_10T2", "AKE_init_send_time",
            "HDCP_EN_CLR", "AKE_init_receive_time", "AKE_Stored_km_receive_time", "AKE_Send_H_prime_receive_time", "LC_Init_receive_time",
            "LC_Send_L_prime_receive_time", "SKE_Send_Eks_receive_time", "AUTH_done_time", "trig_ddc_addr", "ddc_time_out",
            "hdcp_dis_time_out", "time_out", "side_time_out", "rand_gen", "verbose", "interim_verbose", "REAUTH_REQ_OLD",
            "TE_ALLOW_NOT_StoredKm", "TE_1B_CASCADE_DEPTH", "TE_1B_DEVICE_COUNT", "TE_3B_CASCADE_DEPTH", "TE_3B_DEVICE_COUNT",
            "TE_3C11_CASCADE_DEPTH", "TE_3C11_DEVICE_COUNT", "TE_3C12_CASCADE_DEPTH", "TE_3C12_DEVICE_COUNT", "TE_3C18_DEVICE_COUNT",
            "TE_3C19_CASCADE_DEPTH" };
        private static readonly string[] OneXInfo = { "TE_VERSION", "SW_VERSION", "OneXDEVICE", "OneXRepeat_Times", "OneXTimerCount", "verbose",
            "interim_verbose", "OneXmax_ksv", "OneXauthe_count", "OneXHPD_time", "OneXmonitor_pattern", "OneXcp_edid_hpd" };
        private static readonly string[] OneXRepeaterInfo = OneXInfo.Concat(new[] { "OneXsink_1_1_feature_supported", "OneXsink_manual_hpd_supported" }).ToArray();

        private uint set;
        private Dictionary<string, string> values;

        public Configure_Settings(uint set)
        {
            this.set = set;
            values = new Dictionary<string, string>(Defaults);
            if (File.Exists(SettingsFile))
            {
                foreach (string line in File.ReadAllLines(SettingsFile))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0)
                        values[line.Substring(0, eq)] = line.Substring(eq + 1);
                }
            }
        }

        private uint Get([CallerMemberName] string name = null)
        {
            return uint.Parse(values[name]);
        }

        private void Set(string value, [CallerMemberName] string name = null)
        {
            values[name] = value;
            File.WriteAllLines(SettingsFile, values.Select(v => v.Key + "=" + v.Value));
        }

        public void RevertToDef()
        {
            values = new Dictionary<string, string>(Defaults);
            File.WriteAllLines(SettingsFile, values.Select(v => v.Key + "=" + v.Value));
        }

        public bool IsGenerateReport()
        {
            return Get("GenerateReport") != 0;
        }

        /// <summary>
        /// The settings summary printed at the top of each log: one "name = value" line per setting of
        /// the calling module (kind 1 Transmitter, 2 Receiver, 3 Repeater; the 1.x set has one list, and one more for the repeater).
        /// </summary>
        public string GetSettingsInfo(int kind)
        {
            string[] names = set == 1 ? (kind == 3 ? OneXRepeaterInfo : OneXInfo) : kind == 2 ? ReceiverInfo : kind == 3 ? RepeaterInfo : TransmitterInfo;
            return "================Settings================\r\n"
                + string.Join("\r\n", names.Select(n => n + " = " + (n == "SW_VERSION" ? SW_VERSION : values[n])));
        }

        public string TE_VERSION { get { return values["TE_VERSION"]; } set { Set(value); } }
        /// <summary>The release version of the program that runs.</summary>
        public string SW_VERSION { get { return System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString(); } }
        /// <summary>set 0 keeps the 2.x device (DEVICE), set 1 the 1.x device (OneXDEVICE).</summary>
        public uint DEVICE { get { return Get(set == 1 ? "OneXDEVICE" : "DEVICE"); } set { Set(value.ToString(), set == 1 ? "OneXDEVICE" : "DEVICE"); } }
        public uint VERSION { get { return Get(); } set { Set(value.ToString()); } }
        public uint Repeat_Times { get { return Get(); } set { Set(value.ToString()); } }
        public uint TimerCount { get { return Get(); } set { Set(value.ToString()); } }
        public uint UseTestKey { get { return Get(); } set { Set(value.ToString()); } }
        public uint SourceTestKey { get { return Get(); } set { Set(value.ToString()); } }
        public uint VPG_EN { get { return Get(); } set { Set(value.ToString()); } }
        public uint DDC_ClkFreq { get { return Get(); } set { Set(value.ToString()); } }
        public uint Not_stop_hdcp_disable_error { get { return Get(); } set { Set(value.ToString()); } }
        public uint TwoXauthe_count { get { return Get(); } set { Set(value.ToString()); } }
        public uint HPD_time { get { return Get(); } set { Set(value.ToString()); } }
        public uint HPD_time_CTS { get { return Get(); } set { Set(value.ToString()); } }
        public uint H_timeout_11T2 { get { return Get(); } set { Set(value.ToString()); } }
        public uint H_timeout_11T3 { get { return Get(); } set { Set(value.ToString()); } }
        public uint L_timeout_13T2 { get { return Get(); } set { Set(value.ToString()); } }
        public uint V_timeout_02T2 { get { return Get(); } set { Set(value.ToString()); } }
        public uint M_timeout_10T2 { get { return Get(); } set { Set(value.ToString()); } }
        public uint AKE_init_send_time { get { return Get(); } set { Set(value.ToString()); } }
        public uint HDCP_EN_CLR { get { return Get(); } set { Set(value.ToString()); } }
        public uint AKE_init_receive_time { get { return Get(); } set { Set(value.ToString()); } }
        public uint AKE_Stored_km_receive_time { get { return Get(); } set { Set(value.ToString()); } }
        public uint AKE_Send_H_prime_receive_time { get { return Get(); } set { Set(value.ToString()); } }
        public uint LC_Init_receive_time { get { return Get(); } set { Set(value.ToString()); } }
        public uint LC_Send_L_prime_receive_time { get { return Get(); } set { Set(value.ToString()); } }
        public uint SKE_Send_Eks_receive_time { get { return Get(); } set { Set(value.ToString()); } }
        public uint AUTH_done_time { get { return Get(); } set { Set(value.ToString()); } }
        public uint trig_ddc_addr { get { return Get(); } set { Set(value.ToString()); } }
        public uint ddc_time_out { get { return Get(); } set { Set(value.ToString()); } }
        public uint hdcp_dis_time_out { get { return Get(); } set { Set(value.ToString()); } }
        public uint time_out { get { return Get(); } set { Set(value.ToString()); } }
        public uint side_time_out { get { return Get(); } set { Set(value.ToString()); } }
        public uint rand_gen { get { return Get(); } set { Set(value.ToString()); } }
        public uint verbose { get { return Get(); } set { Set(value.ToString()); } }
        public uint interim_verbose { get { return Get(); } set { Set(value.ToString()); } }
        public uint REAUTH_REQ_OLD { get { return Get(); } set { Set(value.ToString()); } }
        public uint TE_ALLOW_NOT_StoredKm { get { return Get(); } set { Set(value.ToString()); } }
        public uint TE_1B_CASCADE_DEPTH { get { return Get(); } set { Set(value.ToString()); } }
        public uint TE_1B_DEVICE_COUNT { get { return Get(); } set { Set(value.ToString()); } }
        public uint TE_3B_CASCADE_DEPTH { get { return Get(); } set { Set(value.ToString()); } }
        public uint TE_3B_DEVICE_COUNT { get { return Get(); } set { Set(value.ToString()); } }
        public uint TE_3C11_CASCADE_DEPTH { get { return Get(); } set { Set(value.ToString()); } }
        public uint TE_3C11_DEVICE_COUNT { get { return Get(); } set { Set(value.ToString()); } }
        public uint TE_3C12_CASCADE_DEPTH { get { return Get(); } set { Set(value.ToString()); } }
        public uint TE_3C12_DEVICE_COUNT { get { return Get(); } set { Set(value.ToString()); } }
        public uint TE_3C18_DEVICE_COUNT { get { return Get(); } set { Set(value.ToString()); } }
        public uint TE_3C19_CASCADE_DEPTH { get { return Get(); } set { Set(value.ToString()); } }
        public uint OneXRepeat_Times { get { return Get(); } set { Set(value.ToString()); } }
        public uint OneXTimerCount { get { return Get(); } set { Set(value.ToString()); } }
        public uint OneXmax_ksv { get { return Get(); } set { Set(value.ToString()); } }
        public uint OneXauthe_count { get { return Get(); } set { Set(value.ToString()); } }
        public uint OneXHPD_time { get { return Get(); } set { Set(value.ToString()); } }
        public uint OneXmonitor_pattern { get { return Get(); } set { Set(value.ToString()); } }
        public uint OneXcp_edid_hpd { get { return Get(); } set { Set(value.ToString()); } }
        public uint OneXsink_1_1_feature_supported { get { return Get(); } set { Set(value.ToString()); } }
        public uint OneXsink_manual_hpd_supported { get { return Get(); } set { Set(value.ToString()); } }
    }
}
