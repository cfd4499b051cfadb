/*
 * Holds the entry points that the modules call to configure the test engine and store its
 * settings. Most setters copy their uint argument unchanged into the matching g_ field, without
 * range checks. TE_configure turns g_mode and g_DEVICE into lane assignments. VideoOn turns
 * g_VPG_EN into a timing name. Because those two methods read g_DEVICE and g_VPG_EN, Set_DEVICE
 * and Set_VPG_EN must run before them for new values to count.
 */
namespace HDCP2xBasic
{
    public partial class hdcp2xTE_core
    {
        #region configuration (called by the modules)
        /// <summary>
        /// Sets the TX/RX lanes (the TE side that faces the DUT takes g_DEVICE, the other HDMI) and
        /// initialises both engines.
        /// </summary>
        public uint TE_configure(uint config = 1)
        {
            // A config of 0 skips all configuration, and the method returns 0 whether or not
            // anything was configured.
            if (config != 0)
            {
                // Example: g_mode "source" with g_DEVICE "MHL" gives tx "MHL" and rx "HDMI"; a
                // g_mode that is neither "source" nor "sink" puts both lanes on "HDMI".
                tx_configure(g_mode == "source" ? g_DEVICE : "HDMI");
                rx_configure(g_mode == "sink" ? g_DEVICE : "HDMI");
                // Both lanes are set before either engine is initialised, and the source engine is
                // initialised before the sink.
                TE_init(source);
                TE_init(sink);
            }
            return 0;
        }

        public void VideoMute(uint bNoSignal) { video_mute(bNoSignal); }

        /// <summary>
        /// As SP3 of the 1.x source: the PLL and the pattern generator (with the DDC clock) for the
        /// timing g_VPG_EN selects (1: 480p, 2: 720p, 3: 1080p, 4: 576p50); "NOPE" (external
        /// generator) stops the internal one and unmutes the output.
        /// </summary>
        public uint VideoOn()
        {
            // Any g_VPG_EN outside 1 to 4, including 0, yields "NOPE"; for example g_VPG_EN 3
            // passes "1080p" to both pll_set and vpg_set, the PLL first.
            string timing = (g_VPG_EN == 1) ? "480p" : (g_VPG_EN == 2) ? "720p" : (g_VPG_EN == 3) ? "1080p" : (g_VPG_EN == 4) ? "576p50" : "NOPE";
            pll_set(timing);
            vpg_set(timing);
            return 0;
        }

        public void reset_Edid_Initialized_Flag() { g_Edid_Initialized = false; }
        #endregion

        #region settings (called by the modules)
        /// <summary>
        /// Only PRO2_2 yields "2.2"; every other number, even an undefined enum value, yields
        /// "2.3".
        /// </summary>
        public void Set_VERSION(uint version) { g_VERSION = ((_E_HdcpProtocol)version == _E_HdcpProtocol.PRO2_2) ? "2.2" : "2.3"; }
        /// <summary>
        /// Only the HDMI enum value yields "HDMI"; any other number becomes "MHL", which
        /// TE_configure then assigns to the DUT-facing lane.
        /// </summary>
        public void Set_DEVICE(uint device) { g_DEVICE = (device == (uint)_E_devName.HDMI) ? "HDMI" : "MHL"; }
        public void Set_VPG_EN(uint vpg_en) { g_VPG_EN = vpg_en; }
        public void Set_UseTestKey(uint use_test_key) { g_UseTestKey = use_test_key; }
        public void Set_SourceTestKey(uint test_key) { g_SourceTestKey = test_key; }
        public void Set_rand_gen(uint rand_gen) { g_rand_gen = rand_gen; }
        /// <summary>
        /// These time setters store the value as given, with no range check or unit conversion.
        /// </summary>
        public void Set_time_out(uint time_out) { g_time_out = time_out; }
        public void Set_ddc_time_out(uint time_out) { g_ddc_time_out = time_out; }
        public void Set_hdcp_dis_time_out(uint time_out) { g_hdcp_dis_time_out = time_out; }
        public void Set_side_time_out(uint time_out) { g_side_time_out = time_out; }
        public void Set_trig_ddc_addr(uint addr) { g_trig_ddc_addr = addr; }
        public void Set_AUTH_done_time(uint time) { g_AUTH_done_time = time; }
        public void Set_ddc_output_clk(uint clk) { g_ddc_output_clk = clk; }
        public void Set_Not_stop_hdcp_disable_error(uint not_stop) { g_Not_stop_hdcp_disable_error = not_stop; }
        public void Set_HPD_time_CTS(uint hpd_time) { g_HPD_time_CTS = hpd_time; }
        public void Set_HDCP_EN_CLR(uint hdcp_en_clr) { g_HDCP_EN_CLR = hdcp_en_clr; }
        public void Set_REAUTH_REQ_OLD(uint reauth_req_old) { g_REAUTH_REQ_OLD = reauth_req_old; }
        public void Set_TE_ALLOW_NOT_StoredKm(uint allow) { g_TE_ALLOW_NOT_StoredKm = allow; }
        public void Set_H_timeout_11T2(uint time) { g_H_timeout_11T2 = time; }
        public void Set_H_timeout_11T3(uint time) { g_H_timeout_11T3 = time; }
        public void Set_L_timeout_13T2(uint time) { g_L_timeout_13T2 = time; }
        public void Set_V_timeout_02T2(uint time) { g_V_timeout_02T2 = time; }
        public void Set_M_timeout_10T2(uint time) { g_M_timeout_10T2 = time; }
        public void Set_AKE_init_send_time(uint time) { g_AKE_init_send_time = time; }
        public void Set_AKE_init_receive_time(uint time) { g_AKE_init_receive_time = time; }
        public void Set_AKE_Stored_km_receive_time(uint time) { g_AKE_Stored_km_receive_time = time; }
        public void Set_AKE_Send_H_prime_receive_time(uint time) { g_AKE_Send_H_prime_receive_time = time; }
        public void Set_LC_Init_receive_time(uint time) { g_LC_Init_receive_time = time; }
        public void Set_LC_Send_L_prime_receive_time(uint time) { g_LC_Send_L_prime_receive_time = time; }
        public void Set_SKE_Send_Eks_receive_time(uint time) { g_SKE_Send_Eks_receive_time = time; }
        /// <summary>
        /// sink_1B_begin hands this pair to sink_set_repeater; rep_topology overrides it for one
        /// body and restores it in finally, even when the body throws.
        /// </summary>
        public void Set_TE_1B_CASCADE_DEPTH(uint depth) { g_TE_1B_CASCADE_DEPTH = depth; }
        public void Set_TE_1B_DEVICE_COUNT(uint count) { g_TE_1B_DEVICE_COUNT = count; }
        public void Set_TE_3B_CASCADE_DEPTH(uint depth) { g_TE_3B_CASCADE_DEPTH = depth; }
        public void Set_TE_3B_DEVICE_COUNT(uint count) { g_TE_3B_DEVICE_COUNT = count; }
        /// <summary>
        /// sink_3C_II writes depth+1 and count+1 into the expected RxInfo word; for example depth 1
        /// and count 2 give (2 &lt;&lt; 9) | (3 &lt;&lt; 4).
        /// </summary>
        public void Set_TE_3C11_CASCADE_DEPTH(uint depth) { g_TE_3C11_CASCADE_DEPTH = depth; }
        public void Set_TE_3C11_DEVICE_COUNT(uint count) { g_TE_3C11_DEVICE_COUNT = count; }
        /// <summary>
        /// sink_3C_12 reads this pair when it turns the TE sink into a repeater.
        /// </summary>
        public void Set_TE_3C12_CASCADE_DEPTH(uint depth) { g_TE_3C12_CASCADE_DEPTH = depth; }
        public void Set_TE_3C12_DEVICE_COUNT(uint count) { g_TE_3C12_DEVICE_COUNT = count; }
        public void Set_TE_3C18_DEVICE_COUNT(uint count) { g_TE_3C18_DEVICE_COUNT = count; }
        public void Set_TE_3C19_CASCADE_DEPTH(uint depth) { g_TE_3C19_CASCADE_DEPTH = depth; }
        #endregion
    }
}
