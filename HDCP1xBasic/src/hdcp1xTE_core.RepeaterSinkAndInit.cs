using System;
using System.Reflection;
using System.Linq;
using System.Diagnostics;
using System.IO;
using FXLibrary;
using HDCP1xBasic;

#if HDCP2X
namespace HDCP2xBasic
#else
namespace HDCP1xBasic
#endif
{
#if HDCP2X
    public partial class hdcp2xTE_core
#else
    public partial class hdcp1xTE_core
#endif
    {
#if !HDCP2X
        public uint TE_CallRepeaterSinkFunc(uint funcIndx, string excel_file_name, uint otp_num = 0, uint init_call = 1)
        {
            uint res = 0;

            switch (funcIndx)
            {
                #region Source 1A: Basic Authentication procedure
                case 0: return sink_1A_01(true);
                case 1: return sink_1A_04();
                case 2: return sink_1A_05();
                case 3: return sink_1A_06();
                case 4: return sink_1A_09();
                #endregion
                #region Source 1B: Repeater Authentication through RepeaterAuth_Send_Ack
                // The first argument is g_max_ksv - 1 and the second is the same value capped at
                // 6. With g_max_ksv = 10 this gives 9 and 6; with g_max_ksv = 5 it gives 4 and 4.
                case 5: return sink_1B_01(g_max_ksv - 1, (g_max_ksv - 1) > 6 ? 6 : g_max_ksv - 1, true, 1);
                case 6: return sink_1B_01(0, 0, true, 1);
                case 7: return sink_1B_03(1, 1);
                case 8: return sink_1B_04(g_max_ksv - 1, (g_max_ksv - 1) > 6 ? 6 : g_max_ksv - 1, 1);
                case 9: return sink_1B_04(0, 0, 1);
                case 10: return sink_1B_05(1);
                case 11: return sink_1B_06(1);
                #endregion
                #region Sink 1C: uttSink_3C_II_01
                case 12:
                    // Cases 12, 13, 24 and 25 run only when the sink 1.1 features are not
                    // supported. Cases 14 to 17 and 26 to 29 run only when they are. A skipped
                    // case returns Error_skip_test before any register is touched.
                    if (g_sink_1_1_feature_supported != 0) { print_result(String.Format("{0,-4}Sink 1.1Features_Supported={1}, Skip Test!\r\n", "", (g_sink_1_1_feature_supported != 0) ? "Yes" : "No")); return Error_skip_test; }
                    // Clears the init, test-done, repeater-ready, second-auth and HPD-request
                    // handshake bits before the run, so the test never sees a flag left by an
                    // earlier case.
                    sink_WregWriteBit(ext_source_inter_board_addr, sink_init_done | source_test_done | repeater_ready_bit | second_auth_done | source_require_hpd, 0);
                    res = sink_1A_01(false, 0, 1);
                    break;
                #endregion
                #region Sink 1D: uttSink_3C_II_02
                case 13:
                    if (g_sink_1_1_feature_supported != 0) { print_result(String.Format("{0,-4}Sink 1.1Features_Supported={1}, Skip Test!\r\n", "", (g_sink_1_1_feature_supported != 0) ? "Yes" : "No")); return Error_skip_test; }
                    sink_WregWriteBit(ext_source_inter_board_addr, sink_init_done | source_test_done | repeater_ready_bit | second_auth_done | source_require_hpd, 0);
                    res = sink_1A_01(false, 0, 1);
                    break;
                #endregion
                #region Sink 1E: uttSink_3C_II_03
                case 14:
                    if (g_sink_1_1_feature_supported == 0) { print_result(String.Format("{0,-4}Sink 1.1Features_Supported={1}, Skip Test!\r\n", "", (g_sink_1_1_feature_supported != 0) ? "Yes" : "No")); return Error_skip_test; }
                    sink_WregWriteBit(ext_source_inter_board_addr, sink_init_done | source_test_done | repeater_ready_bit | second_auth_done | source_require_hpd, 0);
                    res = sink_1A_01(false, 0, 1);
                    break;
                #endregion
                #region Sink 1F: uttSink_3C_II_04
                case 15:
                    if (g_sink_1_1_feature_supported == 0) { print_result(String.Format("{0,-4}Sink 1.1Features_Supported={1}, Skip Test!\r\n", "", (g_sink_1_1_feature_supported != 0) ? "Yes" : "No")); return Error_skip_test; }
                    sink_WregWriteBit(ext_source_inter_board_addr, sink_init_done | source_test_done | repeater_ready_bit | second_auth_done | source_require_hpd, 0);
                    res = sink_1A_01(false, 0, 1);
                    break;
                #endregion
                #region Sink 1G: uttSink_3C_II_05
                case 16:
                    if (g_sink_1_1_feature_supported == 0) { print_result(String.Format("{0,-4}Sink 1.1Features_Supported={1}, Skip Test!\r\n", "", (g_sink_1_1_feature_supported != 0) ? "Yes" : "No")); return Error_skip_test; }
                    sink_WregWriteBit(ext_source_inter_board_addr, sink_init_done | source_test_done | repeater_ready_bit | second_auth_done | source_require_hpd, 0);
                    res = sink_1A_01(false, 0, 1);
                    break;
                #endregion
                #region Sink 1H: uttSink_3C_II_06
                case 17:
                    if (g_sink_1_1_feature_supported == 0) { print_result(String.Format("{0,-4}Sink 1.1Features_Supported={1}, Skip Test!\r\n", "", (g_sink_1_1_feature_supported != 0) ? "Yes" : "No")); return Error_skip_test; }
                    sink_WregWriteBit(ext_source_inter_board_addr, sink_init_done | source_test_done | repeater_ready_bit | second_auth_done | source_require_hpd, 0);
                    res = sink_1A_01(false, 0, 1);
                    break;
                #endregion
                #region Sink 1I: uttSink_3C_II_07
                case 18:
                    // This case runs only when the sink supports manual HPD. Otherwise it is
                    // reported and skipped.
                    if (g_sink_manual_hpd_supported == 0) { print_result(String.Format("{0,-4}Sink Manual_HPD_Supported={1}, Skip Test!\r\n", "", (g_sink_manual_hpd_supported == 0) ? "No" : "Yes")); return Error_skip_test; }
                    sink_WregWriteBit(ext_source_inter_board_addr, sink_init_done | source_test_done | repeater_ready_bit | second_auth_done | source_require_hpd, 0);
                    res = sink_1A_01(false, 0, 1);
                    break;
                #endregion
                #region Sink 1J: Sink Favor and Disfavor SAST: uttSink_3C_II_08,-09,-11
                case 19:
                // Cases 19 to 21 have no feature gate. They always run the same sequence.
                case 20:
                case 21:
                    sink_WregWriteBit(ext_source_inter_board_addr, sink_init_done | source_test_done | repeater_ready_bit | second_auth_done | source_require_hpd, 0);
                    res = sink_1A_01(false, 0, 1);
                    break;
                #endregion
                #region Sink 1K: Dummy: uttSink_3C_II_10
                case 22:
                    // Loads an all-ones BKSV into both register layouts, the split high-4/low-1
                    // pair and the engine low-4/high-1 pair. The restore after the test writes the
                    // same four registers.
                    FXintf.wregWrite(BksvLow1byteAddr, 0xFF000000);
                    FXintf.wregWrite(BksvHigh4BytesAddr, 0xFFFFFFFF);
                    FXintf.wregWrite(EngineBksvLow4BytesAddr, 0xFFFFFFFF);
                    FXintf.wregWrite(EngineBksvHigh1BytesAddr, 0x000000FF);
                    sink_WregWriteBit(RxCtrlRegAddr, reg_rxte_1_4_en_bit, reg_rxte_1_4_en_bit);
                    sink_WregWriteBit(ext_source_inter_board_addr, sink_init_done | source_test_done | repeater_ready_bit | second_auth_done | source_require_hpd, 0);
                    // The result of this run is not kept, so this case returns 0 from res.
                    sink_1A_01(false, 0, 1);
                    while ((FXintf.wregRead(ext_source_inter_board_addr) & source_test_done) != source_test_done) ;
                    // Puts BksvValue back in both layouts. For BksvValue 0x1122334455 the writes
                    // are: high register 0x11223344, low register 0x55000000 (low byte moved to
                    // the top), engine low 0x22334455, engine high 0x11.
                    FXintf.wregWrite(BksvHigh4BytesAddr, (uint)(BksvValue >> 8));
                    FXintf.wregWrite(BksvLow1byteAddr, (uint)((BksvValue & 0x000000FF) << 24));
                    FXintf.wregWrite(EngineBksvLow4BytesAddr, (uint)BksvValue);
                    FXintf.wregWrite(EngineBksvHigh1BytesAddr, (uint)(BksvValue >> 32));
                    // Only source_test_done is cleared here, which lets the next dummy case wait
                    // on it again.
                    sink_WregWriteBit(ext_source_inter_board_addr, source_test_done, 0);
                    break;
                #endregion
                #region Dummy Repeater
                case 23:
                    // The r0p mask is set only for the duration of this case and cleared at its
                    // end. The 1.4 enable bit stays set afterwards.
                    sink_WregWriteBit(RxCtrlRegAddr, reg_rxte_r0p_mask_bit, reg_rxte_r0p_mask_bit);
                    sink_WregWriteBit(RxCtrlRegAddr, reg_rxte_1_4_en_bit, reg_rxte_1_4_en_bit);
                    sink_WregWriteBit(ext_source_inter_board_addr, sink_init_done | source_test_done | repeater_ready_bit | second_auth_done | source_require_hpd, 0);
                    sink_1A_01(false, 0, 1);
                    while ((FXintf.wregRead(ext_source_inter_board_addr) & source_test_done) != source_test_done) ;
                    sink_WregWriteBit(RxCtrlRegAddr, reg_rxte_r0p_mask_bit, 0);
                    sink_WregWriteBit(ext_source_inter_board_addr, source_test_done, 0);
                    break;
                #endregion

                #region Dummy Sink for 2A13:uttSource_2A_13-014-015
                case 24:
                    if (g_sink_1_1_feature_supported != 0) { print_result(String.Format("{0,-4}Sink 1.1Features_Supported={1}, Skip Test!\r\n", "", (g_sink_1_1_feature_supported != 0) ? "Yes" : "No")); return Error_skip_test; }
                    sink_WregWriteBit(ext_source_inter_board_addr, sink_init_done | source_test_done | repeater_ready_bit | second_auth_done | source_require_hpd, 0);
                    res = sink_3C_II_01_test();
                    break;
                case 25:
                    if (g_sink_1_1_feature_supported != 0) { print_result(String.Format("{0,-4}Sink 1.1Features_Supported={1}, Skip Test!\r\n", "", (g_sink_1_1_feature_supported != 0) ? "Yes" : "No")); return Error_skip_test; }
                    sink_WregWriteBit(ext_source_inter_board_addr, sink_init_done | source_test_done | repeater_ready_bit | second_auth_done | source_require_hpd, 0);
                    res = sink_3C_II_01_test();
                    break;
                case 26:
                    if (g_sink_1_1_feature_supported == 0) { print_result(String.Format("{0,-4}Sink 1.1Features_Supported={1}, Skip Test!\r\n", "", (g_sink_1_1_feature_supported != 0) ? "Yes" : "No")); return Error_skip_test; }
                    sink_WregWriteBit(ext_source_inter_board_addr, sink_init_done | source_test_done | repeater_ready_bit | second_auth_done | source_require_hpd, 0);
                    res = sink_3C_II_01_test();
                    break;
                #endregion
                #region Dummy Sink for 2A16: uttSource_2A_16-018
                case 27:
                    if (g_sink_1_1_feature_supported == 0) { print_result(String.Format("{0,-4}Sink 1.1Features_Supported={1}, Skip Test!\r\n", "", (g_sink_1_1_feature_supported != 0) ? "Yes" : "No")); return Error_skip_test; }
                    sink_WregWriteBit(ext_source_inter_board_addr, sink_init_done | source_test_done | repeater_ready_bit | second_auth_done | source_require_hpd, 0);
                    res = sink_3C_II_01_test();
                    break;
                case 28:
                    if (g_sink_1_1_feature_supported == 0) { print_result(String.Format("{0,-4}Sink 1.1Features_Supported={1}, Skip Test!\r\n", "", (g_sink_1_1_feature_supported != 0) ? "Yes" : "No")); return Error_skip_test; }
                    sink_WregWriteBit(ext_source_inter_board_addr, sink_init_done | source_test_done | repeater_ready_bit | second_auth_done | source_require_hpd, 0);
                    res = sink_3C_II_01_test();
                    break;
                #endregion
                #region Dummy Sink for 2A17: uttSource_2A_17-019
                case 29:
                    if (g_sink_1_1_feature_supported == 0) { print_result(String.Format("{0,-4}Sink 1.1Features_Supported={1}, Skip Test!\r\n", "", (g_sink_1_1_feature_supported != 0) ? "Yes" : "No")); return Error_skip_test; }
                    sink_WregWriteBit(ext_source_inter_board_addr, sink_init_done | source_test_done | repeater_ready_bit | second_auth_done | source_require_hpd, 0);
                    res = sink_3C_II_01_test();
                    break;
                #endregion

                #region Dummy Sink for 2A11-12-13-14: uttSource_2A_11-012-013-014
                case 30:
                    // Cases 30, 33 and 36 run only when Cp-Edid_Hpd is off. Cases 31, 32, 34, 35,
                    // 37 and 38 run only when it is on.
                    if (g_cp_edid_hpd != 0) { print_result(String.Format("{0,-4}Cp-Edid_Hpd={1}, Skip Test!\r\n", "", (g_cp_edid_hpd != 0) ? "Yes" : "No")); return Error_skip_test; }
                    sink_WregWriteBit(ext_source_inter_board_addr, sink_init_done | source_test_done | repeater_ready_bit | second_auth_done | source_require_hpd, 0);
                    res = sink_3C_II_02_test();
                    break;
                case 31:
                    if (g_cp_edid_hpd == 0) { print_result(String.Format("{0,-4}Cp-Edid_Hpd={1}, Skip Test!\r\n", "", (g_cp_edid_hpd != 0) ? "Yes" : "No")); return Error_skip_test; }
                    sink_WregWriteBit(ext_source_inter_board_addr, sink_init_done | source_test_done | repeater_ready_bit | second_auth_done | source_require_hpd, 0);
                    res = sink_3C_II_02_test();
                    break;
                case 32:
                    if (g_cp_edid_hpd == 0) { print_result(String.Format("{0,-4}Cp-Edid_Hpd={1}, Skip Test!\r\n", "", (g_cp_edid_hpd != 0) ? "Yes" : "No")); return Error_skip_test; }
                    sink_WregWriteBit(ext_source_inter_board_addr, sink_init_done | source_test_done | repeater_ready_bit | second_auth_done | source_require_hpd, 0);
                    res = sink_3C_II_02_test();
                    break;
                #endregion
                #region Dummy Sink for 2A15: uttSource_2A_15-017
                case 33:
                    if (g_cp_edid_hpd != 0) { print_result(String.Format("{0,-4}Cp-Edid_Hpd={1}, Skip Test!\r\n", "", (g_cp_edid_hpd != 0) ? "Yes" : "No")); return Error_skip_test; }
                    sink_WregWriteBit(ext_source_inter_board_addr, sink_init_done | source_test_done | repeater_ready_bit | second_auth_done | source_require_hpd, 0);
                    res = sink_3C_II_03_test();
                    break;
                case 34:
                    if (g_cp_edid_hpd == 0) { print_result(String.Format("{0,-4}Cp-Edid_Hpd={1}, Skip Test!\r\n", "", (g_cp_edid_hpd != 0) ? "Yes" : "No")); return Error_skip_test; }
                    sink_WregWriteBit(ext_source_inter_board_addr, sink_init_done | source_test_done | repeater_ready_bit | second_auth_done | source_require_hpd, 0);
                    res = sink_3C_II_03_test();
                    break;
                case 35:
                    if (g_cp_edid_hpd == 0) { print_result(String.Format("{0,-4}Cp-Edid_Hpd={1}, Skip Test!\r\n", "", (g_cp_edid_hpd != 0) ? "Yes" : "No")); return Error_skip_test; }
                    sink_WregWriteBit(ext_source_inter_board_addr, sink_init_done | source_test_done | repeater_ready_bit | second_auth_done | source_require_hpd, 0);
                    res = sink_3C_II_03_test();
                    break;
                #endregion
                #region Dummy Sink for 2A18-019-020(Need to Option): uttSource_2A_18-019-020
                case 36:
                    if (g_cp_edid_hpd != 0) { print_result(String.Format("{0,-4}Cp-Edid_Hpd={1}, Skip Test!\r\n", "", (g_cp_edid_hpd != 0) ? "Yes" : "No")); return Error_skip_test; }
                    sink_WregWriteBit(ext_source_inter_board_addr, sink_init_done | source_test_done | repeater_ready_bit | second_auth_done | source_require_hpd, 0);
                    res = sink_3C_II_04_test(g_max_ksv - 1, (g_max_ksv - 1) > 6 ? 6 : g_max_ksv - 1, false);
                    break;
                case 37:
                    if (g_cp_edid_hpd == 0) { print_result(String.Format("{0,-4}Cp-Edid_Hpd={1}, Skip Test!\r\n", "", (g_cp_edid_hpd != 0) ? "Yes" : "No")); return Error_skip_test; }
                    sink_WregWriteBit(ext_source_inter_board_addr, sink_init_done | source_test_done | repeater_ready_bit | second_auth_done | source_require_hpd, 0);
                    res = sink_3C_II_04_test(g_max_ksv - 1, (g_max_ksv - 1) > 6 ? 6 : g_max_ksv - 1, false);
                    break;
                case 38:
                    if (g_cp_edid_hpd == 0) { print_result(String.Format("{0,-4}Cp-Edid_Hpd={1}, Skip Test!\r\n", "", (g_cp_edid_hpd != 0) ? "Yes" : "No")); return Error_skip_test; }
                    sink_WregWriteBit(ext_source_inter_board_addr, sink_init_done | source_test_done | repeater_ready_bit | second_auth_done | source_require_hpd, 0);
                    res = sink_3C_II_04_test(g_max_ksv - 1, (g_max_ksv - 1) > 6 ? 6 : g_max_ksv - 1, false);
                    break;
                #endregion
                #region Dummy Sink for 2A20: uttSource_2A_20-024
                case 39:
                    sink_WregWriteBit(ext_source_inter_board_addr, sink_init_done | source_test_done | repeater_ready_bit | second_auth_done | source_require_hpd, 0);
                    // Passes 0x33 as its last argument, while case 40 passes funcIndx in that
                    // position.
                    res = sink_3C_II_05_test(g_max_ksv - 1, (g_max_ksv - 1) > 6 ? 6 : g_max_ksv - 1,false, true, 0, 0, true, 0x33);
                    break;
                case 40:
                    sink_WregWriteBit(ext_source_inter_board_addr, sink_init_done | source_test_done | repeater_ready_bit | second_auth_done | source_require_hpd, 0);
                    // Unlike the other cases, the first argument here is g_max_ksv itself, not
                    // g_max_ksv - 1. The second argument is still capped at 6.
                    res = sink_3C_II_05_test(g_max_ksv, (g_max_ksv - 1) > 6 ? 6 : g_max_ksv - 1, false, true, 0, 0, false, funcIndx);
                    break;
                #endregion
                #region Dummy Sink for 2A21: uttSource_2A_21-025
                case 41:
                    sink_WregWriteBit(ext_source_inter_board_addr, sink_init_done | source_test_done | repeater_ready_bit | second_auth_done | source_require_hpd, 0);
                    // The fixed 7 and 7 do not depend on g_max_ksv.
                    res = sink_3C_II_05_test(7, 7, false, true, 0, 0, false, 0x33);//Max_Ksv
                    break;
                #endregion
                #region Dummy Sink for 2A22: uttSource_2A_22-026
                case 42:
                    sink_WregWriteBit(ext_source_inter_board_addr, sink_init_done | source_test_done | repeater_ready_bit | second_auth_done | source_require_hpd, 0);
                    res = sink_3C_II_05_test(g_max_ksv - 1, (g_max_ksv - 1) > 6 ? 6 : g_max_ksv - 1, false, true, 1, 0, false, 0x33);
                    break;
                #endregion
                #region Dummy Sink for 2A24: uttSource_2A_24-028
                case 43:
                    sink_WregWriteBit(ext_source_inter_board_addr, sink_init_done | source_test_done | repeater_ready_bit | second_auth_done | source_require_hpd, 0);
                    res = sink_3C_II_05_test(1, 1, false, true, 0, 1, false, 0x33);
                    break;
                #endregion

                #region Dummy Sink Test, Condition Write for excel_rx_buffer_addr_num and excel_rx_buffer_addr
                case 44:
                    // This case skips the handshake clearing and only forwards the file name,
                    // otp_num and init_call.
                    res = side_rx_info_set(excel_file_name, otp_num, init_call);
                    break;
                #endregion
                case 45: return reset_side_rx_cr();
                case 46: return run_sink_repeater(excel_file_name, otp_num);
                case 47: return side_rx_done();
                case 48: return sink_hdmi_disconnected();
                case 49: return set_side_rx_ready();
                case 50: return sink_begin_test(otp_num);
                // Any index outside 0 to 50 returns 1 without running a test.
                default: res = 1; break;
            }

            return res;
        }
#endif
        #region Config
        public void tx_configure(string device)
        {
            print_log(String.Format("{2,-4}{0}({1})\r\n", MethodBase.GetCurrentMethod().Name, device, ""));

            // Any device string other than "HDMI" or "MHL" leaves the transmit port untouched.
            if (device == "HDMI")
            {
                // Each register is written only when its current value differs, so repeated calls
                // cause no extra writes.
                if (FXintf.wregRead(0x8105) != 0x00000006) { FXintf.wregWrite(0x8105, 0x00000006); }
                if (FXintf.wregRead(0x0708) != 0x00000030) { FXintf.wregWrite(0x0708, 0x00000030); }
            }
            else if (device == "MHL")
            {
                if (FXintf.wregRead(0x8105) != 0x00000006) { FXintf.wregWrite(0x8105, 0x00000006); }
                if (FXintf.wregRead(0x0708) != 0x00000030) { FXintf.wregWrite(0x0708, 0x00000030); }
            }
        }
        public void rx_configure(string device)
        {
            print_log(String.Format("{2,-4}{0}({1})\r\n", MethodBase.GetCurrentMethod().Name, device, ""));
            if (device == "HDMI")
            {
                // The intermediate value is written, then the target value, and only when the
                // register is not already at the target. A port that is already configured is not
                // pulsed again.
                if (FXintf.wregRead(0x8205) != 0x00000004)
                {
                    FXintf.wregWrite(0x8205, 0x0000000C);
                    FXintf.wregWrite(0x8205, 0x00000004);
                }
                if (FXintf.wregRead(0x0707) != 0x00011810) { FXintf.wregWrite(0x0707, 0x00011810); }
            }
            else if (device == "MHL")
            {
                if (FXintf.wregRead(0x8205) != 0x00000004)
                {
                    FXintf.wregWrite(0x8205, 0x0000000C);
                    FXintf.wregWrite(0x8205, 0x00000004);
                }
                if (FXintf.wregRead(0x0707) != 0x00011810) { FXintf.wregWrite(0x0707, 0x00011810); }
            }
        }
        #endregion
#if !HDCP2X
        #region TE check
        public void TE_check(uint core_check = 0)
        {
            print_log(String.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, ""));

            // The clock check runs before the core check.
            g_Clock.ClockCheck();
            check(core_check);
        }
        #endregion
#endif

        public uint set_base_addr(FX2intf FXintf, uint regbase, ref devstruct dev)
        {
            dev.regbase = regbase;
            // The AHB window is always regbase + 0x1000. For regbase 0x8000 it is 0x9000. The CAU
            // is built on that window, and the method always returns 0.
            dev.ahb_sel = regbase + 0x1000;
            dev.CAU = new hdcp2xCAU(dev.ahb_sel, 0, FXintf, this);
            return 0;
        }
#if !HDCP2X
        public uint init(string excel_file_name)
        {
            if (g_verbose != 0)
            {
                print_log(String.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, ""));
            }

            // Any other g_mode leaves both engines' enable state as it was.
            if (g_mode == "source")
            {
                enable_te(source);
                disable_te(sink);
            }
            else if (g_mode == "sink")
            {
                disable_te(source);
                enable_te(sink);
            }

            devstruct dev;
            dev = source;
            // Source and sink get identical setup below: message buffer init (optional), timer
            // reset, auto-clear, message addresses and the constant table.
            if (RXMSGID_BUF_USE != 0)
            {
                rx_msg_buf_init(dev);
            }
            timer_init(dev);

            //Auto Clear of Config Registers
            FXintf.wregWrite(dev.regbase + C_RADDR, SET | (1 << TRIG_AUTO_CLEAR_EN));

            //MSG buffer address initialize
            for (int i = 0; i < SUPPORTED_MSG_KIND.Count(); i++)
            {
                // The 13-bit address is packed twice, into the high and the low halfword. Address
                // 0x0123 gives 0x01230123. The 0x1FFF mask drops any bits above 13.
                FXintf.wregWrite(dev.regbase + MSG_REGBASE_ADDR[SUPPORTED_MSG_KIND[i]], (msg_base_addr[SUPPORTED_MSG_KIND[i]] & 0x00001FFF) << 16 | (msg_base_addr[SUPPORTED_MSG_KIND[i]] & 0x00001FFF));
            }

            //Constant Data initial
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 0x00, (dkey0_addr & 0x00001FFF) | ((Rrx_addr & 0x00001FFF) << 16));
            // Each constant word holds two 13-bit addresses, the first one in the low halfword and
            // the second one in the high halfword. Offsets step by 4 up to 0x28, and the last word
            // carries only one address.
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 0x04, (Rn_addr & 0x00001FFF) | ((DCPkpub_addr & 0x00001FFF) << 16));
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 0x08, (Receiver_ID_addr & 0x00001FFF) | ((RxInfo_addr & 0x00001FFF) << 16));
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 0x0C, (Seq_num_V_addr & 0x00001FFF) | ((K_addr & 0x00001FFF) << 16));
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 0x10, (L_prime_addr & 0x00001FFF) | ((Seq_num_M_addr & 0x00001FFF) << 16));
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 0x14, (RepeaterAuth_Stream_ID_Type_addr & 0x00001FFF) | ((M_prime_addr & 0x00001FFF) << 16));

            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 0x18, (tmp_n_addr & 0x00001FFF) | ((tmp_e_addr & 0x00001FFF) << 16));
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 0x1C, (tmp_M_addr & 0x00001FFF) | ((tmp_addr & 0x00001FFF) << 16));
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 0x20, (res_addr & 0x00001FFF) | ((hmac_tmp_addr & 0x00001FFF) << 16));
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 0x24, (hmac_key_tmp_addr & 0x00001FFF) | ((hmac_result_addr & 0x00001FFF) << 16));
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 0x28, (hmac_buf_tmp_addr & 0x00001FFF));

            // The sink engine must receive the same buffer and constant layout as the source,
            // because both engines use the same address constants.
            dev = sink;
            if (RXMSGID_BUF_USE != 0)
            {
                rx_msg_buf_init(dev);
            }
            timer_init(dev);

            //Auto Clear of Config Registers
            FXintf.wregWrite(dev.regbase + C_RADDR, SET | (1 << TRIG_AUTO_CLEAR_EN));
            //MSG buffer address initialize
            for (int i = 0; i < SUPPORTED_MSG_KIND.Count(); i++)
            {
                FXintf.wregWrite(dev.regbase + MSG_REGBASE_ADDR[SUPPORTED_MSG_KIND[i]], (msg_base_addr[SUPPORTED_MSG_KIND[i]] & 0x00001FFF) << 16 | (msg_base_addr[SUPPORTED_MSG_KIND[i]] & 0x00001FFF));
            }

            //Constant Data initial
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 0x00, (dkey0_addr & 0x00001FFF) | ((Rrx_addr & 0x00001FFF) << 16));
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 0x04, (Rn_addr & 0x00001FFF) | ((DCPkpub_addr & 0x00001FFF) << 16));
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 0x08, (Receiver_ID_addr & 0x00001FFF) | ((RxInfo_addr & 0x00001FFF) << 16));
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 0x0C, (Seq_num_V_addr & 0x00001FFF) | ((K_addr & 0x00001FFF) << 16));
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 0x10, (L_prime_addr & 0x00001FFF) | ((Seq_num_M_addr & 0x00001FFF) << 16));
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 0x14, (RepeaterAuth_Stream_ID_Type_addr & 0x00001FFF) | ((M_prime_addr & 0x00001FFF) << 16));

            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 0x18, (tmp_n_addr & 0x00001FFF) | ((tmp_e_addr & 0x00001FFF) << 16));
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 0x1C, (tmp_M_addr & 0x00001FFF) | ((tmp_addr & 0x00001FFF) << 16));
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 0x20, (res_addr & 0x00001FFF) | ((hmac_tmp_addr & 0x00001FFF) << 16));
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 0x24, (hmac_key_tmp_addr & 0x00001FFF) | ((hmac_result_addr & 0x00001FFF) << 16));
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 0x28, (hmac_buf_tmp_addr & 0x00001FFF));

            // uint.MaxValue acts as a "nothing applied yet" marker, so the next pattern or DVI
            // mode compare always differs and triggers a write.
            g_last_Monitor_Pattern = uint.MaxValue;
            g_last_DVI_Mode = uint.MaxValue;

            return 0;
        }
        public uint TE_init(devstruct dev)
        {
            if (g_init_verbose != 0)
            {
                print_log(String.Format("{2,-4}{0}::{1}\r\n", dev.DevName, MethodBase.GetCurrentMethod().Name, ""));
            }
            // The init bit is pulsed, first set and then reset, so the engine is not held in init.
            // The FIFO and timer inits below use the same pulse pattern.
            FXintf.wregWrite(dev.regbase + C_RADDR, SET | (1 << CR_TE_INIT));
            FXintf.wregWrite(dev.regbase + C_RADDR, RESET | (1 << CR_TE_INIT));
            return 0;
        }
        public uint ddc_tx_fifo_init(devstruct dev)
        {
            if (g_init_verbose != 0)
            {
                print_log(String.Format("{2,-4}{0}::{1}\r\n", dev.DevName, MethodBase.GetCurrentMethod().Name, ""));
            }

            FXintf.wregWrite(dev.regbase + C_RADDR, SET | (1 << CR_DDC_TX_FIFO_INIT));
            FXintf.wregWrite(dev.regbase + C_RADDR, RESET | (1 << CR_DDC_TX_FIFO_INIT));
            return 0;
        }
        public uint ddc_rx_fifo_init(devstruct dev)
        {
            if (g_init_verbose != 0)
            {
                print_log(String.Format("{2,-4}{0}::{1}\r\n", dev.DevName, MethodBase.GetCurrentMethod().Name, ""));
            }

            FXintf.wregWrite(dev.regbase + C_RADDR, SET | (1 << CR_DDC_RX_FIFO_INIT));
            FXintf.wregWrite(dev.regbase + C_RADDR, RESET | (1 << CR_DDC_RX_FIFO_INIT));
            return 0;
        }
        public uint timer_init(devstruct dev)
        {
            if (g_init_verbose != 0)
            {
                print_log(String.Format("{2,-4}{0}::{1}\r\n", dev.DevName, MethodBase.GetCurrentMethod().Name, ""));
            }
            FXintf.wregWrite(dev.regbase + C_RADDR, SET | (1 << CR_TIMER_INIT));
            FXintf.wregWrite(dev.regbase + C_RADDR, RESET | (1 << CR_TIMER_INIT));
            return 0;
        }
        public uint configure_run(uint otp_num = 0)
        {
            if (g_verbose != 0)
            {
                print_log(String.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, ""));
            }

            // Engines and variables are reset before the keys are loaded.
            init_run_core();
            // The file name is fixed and resolved against the current working directory.
            load_otp("TxKey.bin", otp_num);
            return 0;
        }
        public uint init_run_core()
        {
            if (g_verbose != 0)
            {
                print_log(String.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, ""));
            }

            // Test flags are reset before the RISC cores restart, so the cores come up with clean
            // state.
            test_purpose_variable_init();

            // For each engine the message header is cleared, then the RISC is held in reset and
            // released. The source goes first, then the sink.
            rx_msg_header_clear(source);
            risc_reset_assert(source);
            risc_reset_release(source);

            rx_msg_header_clear(sink);
            risc_reset_assert(sink);
            risc_reset_release(sink);

            // Only the sink's reauthentication request is reset.
            hdcp_reset_REAUTH_REQ(sink);
            return 0;
        }
        public uint load_otp(string file_name, uint otp_num)
        {
            if (g_verbose != 0)
            {
                print_log(String.Format("{2,-4}{0}({1})\r\n", MethodBase.GetCurrentMethod().Name, otp_num, ""));
            }

            // In sink mode nothing is read and 0 is returned.
            if (g_mode == "source")
            {
                byte[] ar_read = new byte[312];
                FileStream fs = File.Exists(file_name) ? File.OpenRead(file_name) : null;
                if (fs == null)
                {
                    print_result("Open file error!\n");
                    return 1;
                }
                // Only a read of zero bytes counts as an error. A shorter file leaves the rest of
                // the 312-byte buffer at zero.
                if (fs.Read(ar_read, 0, 312) == 0)
                {
                    fs.Close();
                    print_result("Read file error!\n");
                    return 1;
                }
                if (fs != null) fs.Close();

                ulong ar_Aksv;
                ar_Aksv = 0;
                for (int j = 4; j >= 0; j--)
                {
                    // The AKSV is the 5 bytes at offsets 4 to 8, little-endian. The bytes 01 02 03
                    // 04 05 give 0x0504030201.
                    ar_Aksv = ((ar_Aksv << 8) | ar_read[4 + j]);
                }
                TxKsv = ar_Aksv;

                // chAksv holds the AKSV least significant byte first, which matches the byte order
                // in the file.
                chAksv = new byte[] { (byte)ar_Aksv, (byte)(ar_Aksv >> 8), (byte)(ar_Aksv >> 16), (byte)(ar_Aksv >> 24), (byte)(ar_Aksv >> 32) };
                // There are 40 keys of 7 bytes each, starting at offset 12, each one
                // little-endian. The last key ends at byte 12 + 39*7 + 6 = 291, inside the
                // 312-byte buffer.
                for (int i = 0; i < 40; i++)
                {
                    TxKey[i] = 0;
                    for (int j = 6; j >= 0; j--)
                    {
                        TxKey[i] = ((TxKey[i] << 8) | ar_read[12 + i * 7 + j]);
                    }
                }
            }
            return 0;
        }

        public uint test_purpose_variable_init()
        {

            lv_cur_RxID = 0;
            lv_pre_RxID = 0;
            lv_Invalid_H = 0;
            lv_Invalid_L = 0;
            lv_not_send_L_8051 = 0;
            lv_Invalid_V = 0;
            lv_Invalid_V_ack = 0;
            lv_Invalid_M = 0;
            lv_send_H = 0;
            lv_send_L = 0;
            lv_Seq_num_V_inc = 0;
            lv_not_send_M_8051 = 0;
            lv_check_not_RCVList = 0;
            lv_REPEATER = 0;
            lv_CASCADE_DEPTH = 0;
            // Device count starts at 1, the receiver itself. All other counters start at 0.
            lv_DEVICE_COUNT = 1;       // The number of Receiver in entire MHL cascaded system or Repeater topology    
            lv_MAX_DEVS_EXCEEDED = 0;
            lv_MAX_CASCADE_EXCEEDED = 0;
            lv_PRESENT_HDCP2_0 = 0;// Setting RepeaterAuthentication_Stream_Manage Format Type 0 - HDCP Version is HDCP2.0 
            lv_PRESENT_HDCP1_X = 0;

            lv_smng_parallel = 0;
            // The stream count of 16 matches the length of the array allocated below.
            lv_sm_k = 1; //sm_k not Need duplicate checking in this Test Code Lv_smng:64b
            lv_sm_STREAM_ID_TYPE_pack = new byte[16];
            lv_sm_STREAM_ID_TYPE_cnt = 16;

            lv_notprinterror = 0;
            // These two flags start at 1, unlike the other lv_ flags.
            lv_LC_Send_L_prime_r8051 = 1;
            lv_RepeaterAuth_Stream_Ready_r8051 = 1;

            // The four 8051 fault flags are cleared only on the sink engine.
            FXintf.wregWrite(sink.regbase + C_RADDR, RESET | (1 << CR_8051_Invalid_L));
            FXintf.wregWrite(sink.regbase + C_RADDR, RESET | (1 << CR_8051_not_send_L));
            FXintf.wregWrite(sink.regbase + C_RADDR, RESET | (1 << CR_8051_Invalid_M));
            FXintf.wregWrite(sink.regbase + C_RADDR, RESET | (1 << CR_8051_not_send_M));

            Cmd_Count = 0;
            // The stopwatch restarts on every call, so elapsed time is measured from the most
            // recent core init.
            Main_StopWatch = Stopwatch.StartNew();

            return 0;
        }

#endif
    }
}
