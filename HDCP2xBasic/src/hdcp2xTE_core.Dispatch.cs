using System;
using System.Security.Cryptography;

namespace HDCP2xBasic
{
    public partial class hdcp2xTE_core
    {
        /// <summary>
        /// Runs one sink step of a transmitter DUT (SinkFunc_Indx, 1A: TE as receiver, 1B: TE as
        /// repeater). 0 = pass, 1 = unknown index, else the error bits.
        /// </summary>
        public uint TE_CallSinkFunc(uint funcIndx, string excel_file_name, uint otp_num = 0, uint init_call = 1)
        {
            switch ((SinkFunc_Indx)funcIndx)
            {
                case SinkFunc_Indx.Rx_Initialize: return re_init();
                case SinkFunc_Indx.Rx_Process_Main: return sink_script_init();
                case SinkFunc_Indx.Rx_Test_1A_01: return sink_1A_01(excel_file_name, otp_num, init_call);
                case SinkFunc_Indx.Rx_Test_1A_02: return sink_1A_02(excel_file_name, otp_num, init_call);
                case SinkFunc_Indx.Rx_Test_1A_03: return sink_1A_03(excel_file_name, otp_num, init_call);
                case SinkFunc_Indx.Rx_Test_1A_04: return sink_1A_04(excel_file_name, otp_num, init_call);
                case SinkFunc_Indx.Rx_Test_1A_05: return sink_1A_05(excel_file_name, otp_num, init_call);
                case SinkFunc_Indx.Rx_Test_1A_06: return sink_1A_06(excel_file_name, otp_num, init_call);
                case SinkFunc_Indx.Rx_Test_1A_07: return sink_1A_07(excel_file_name, otp_num, init_call);
                case SinkFunc_Indx.Rx_Test_1A_08: return sink_1A_08(excel_file_name, otp_num, init_call);
                case SinkFunc_Indx.Rx_Test_1A_09: return sink_1A_09(excel_file_name, otp_num, init_call);
                case SinkFunc_Indx.Rx_Test_1A_11T1: return sink_1A_11T1(excel_file_name, otp_num, init_call);
                case SinkFunc_Indx.Rx_Test_1A_11T2: return sink_1A_11T2(excel_file_name, otp_num, init_call);
                case SinkFunc_Indx.Rx_Test_1A_11T3: return sink_1A_11T3(excel_file_name, otp_num, init_call);
                case SinkFunc_Indx.Rx_Test_1A_12: return sink_1A_12(excel_file_name, otp_num, init_call);
                case SinkFunc_Indx.Rx_Test_1A_13T1: return sink_1A_13T1(excel_file_name, otp_num, init_call);
                case SinkFunc_Indx.Rx_Test_1A_13T2: return sink_1A_13T2(excel_file_name, otp_num, init_call);
                case SinkFunc_Indx.Rx_Test_1B_01: return sink_1B_01(excel_file_name, otp_num, init_call);
                case SinkFunc_Indx.Rx_Test_1B_02: return sink_1B_02(excel_file_name, otp_num, init_call);
                case SinkFunc_Indx.Rx_Test_1B_03: return sink_1B_03(excel_file_name, otp_num, init_call);
                case SinkFunc_Indx.Rx_Test_1B_04: return sink_1B_04(excel_file_name, otp_num, init_call);
                case SinkFunc_Indx.Rx_Test_1B_05: return sink_1B_05(excel_file_name, otp_num, init_call);
                case SinkFunc_Indx.Rx_Test_1B_06: return sink_1B_06(excel_file_name, otp_num, init_call);
                case SinkFunc_Indx.Rx_Test_1B_07: return sink_1B_07(excel_file_name, otp_num, init_call);
                case SinkFunc_Indx.Rx_Test_1B_08: return sink_1B_08(excel_file_name, otp_num, init_call);
                case SinkFunc_Indx.Rx_Test_1B_09: return sink_1B_09(excel_file_name, otp_num, init_call);
                case SinkFunc_Indx.Rx_Test_1B_10T0: return sink_1B_10T0(excel_file_name, otp_num, init_call);
                case SinkFunc_Indx.Rx_Test_1B_10T1: return sink_1B_10T1(excel_file_name, otp_num, init_call);
                default: return 1;
            }
        }

        /// <summary>
        /// Runs one step of the TE source against a receiver or repeater DUT (FuncList_Indx). The TE
        /// is the transmitter itself, so each step sends its own message or receives the DUT's reply
        /// within timeOut ms: AKE_Init, Send_Cert, km, H' (1 s / 200 ms stored), Pairing_Info
        /// (200 ms), LC_Init, L' (20 ms), SKE_Send_Eks, then encryption and repeater
        /// authentication. 0 = done, Error_time_check (8) makes Modules.Repeater restart the list, 1 = unknown.
        /// </summary>
        public uint TE_CallSourceFunc(uint funcIndx, string dir, devstruct dev, uint timeOut)
        {
            uint rst = 0, stream_manage_flag = 0;
            switch ((FuncList_Indx)funcIndx)
            {
                case FuncList_Indx.WAIT_AKEINIT_RX: return Connect("rx", dev, timeOut);
                case FuncList_Indx.READ_AKEINIT_RX: draw(Rtx, TestRtx0, TestRtx1); return 0;
                // rtx changes between the authentications of the item even with facsimile keys
                case FuncList_Indx.FORWARD_AKEINIT_WITH_CHANGING_RTX_RRX: RandomNumberGenerator.Create().GetBytes(Rtx); return 0;
                // TxCaps (VERSION 0x02, no capability) is the TE's own: nothing upstream to change
                case FuncList_Indx.FORWARD_AKEINIT_WITH_CHANGING_UPSTREAM_FLAGS: return 0;
                case FuncList_Indx.FORWARD_AKEINIT_TX: return AKE_Init("tx", dev, timeOut);
                case FuncList_Indx.WAIT_AKESENDCERT_RX: return AKE_Send_Cert("rx", dev, timeOut);
                case FuncList_Indx.CHECK_2xEncrypted_ID_NOT_EQUAL_RRX:
                    // A receiver draws rrx anew for every authentication.
                    if (FXintf.array_diff(Rrx, 8, Prev_Rrx, 8) == 0)
                    {
                        print_result(string.Format("Error: DUT sends the rrx of the previous authentication again\r\n"));
                        return Error_source_test;
                    }
                    return 0;
                case FuncList_Indx.FORWARD_AKESENDCERT_TX: return AKE_No_Stored_km("tx", dev, timeOut);
                case FuncList_Indx.FORWARD_AKESENDCERT_STORED_TX: return AKE_Stored_km("tx", dev, timeOut);
                case FuncList_Indx.WAIT_AKENOSTOREDKM_RX: return AKE_Send_H_prime("rx", dev, timeOut);
                case FuncList_Indx.READ_AKENOSTOREDKM_RX: return AKE_Send_Pairing_Info("rx", dev, timeOut);
                case FuncList_Indx.FORWARD_AKENOSTOREDKM_TX: return LC_Init("tx", dev, timeOut);
                case FuncList_Indx.WAIT_LC_INIT_RX: return LC_Send_L_prime("rx", dev, timeOut);
                case FuncList_Indx.FORWARD_LC_INIT_TX: return SKE_Send_Eks("tx", dev, timeOut);
                case FuncList_Indx.WAIT_SKE_SEND_EKS_RX: return ftn_source_check_repeater_action();
                // The reply to an abandoned exchange (L' after LC_Init) is dropped before the new one.
                case FuncList_Indx.CHECK_DUMP_STATUS: return rx_msg_header_clear(dev);
                case FuncList_Indx.DVP_NET_RST: return reset_side_cr();
                // A whole authentication with content stream: AKE, locality check, SKE, then the
                // repeater's ReceiverID_List, Ack and stream management, and encryption.
                case FuncList_Indx.DVP_Send_CS:
                    draw(Rtx, TestRtx0, TestRtx1);
                    if ((rst = Connect("rx", dev, g_time_out)) != 0) return rst;
                    if ((rst = AKE_Init("tx", dev, g_AKE_init_send_time)) != 0) return rst;
                    if ((rst = AKE_Send_Cert("rx", dev, g_time_out)) != 0) return rst;
                    if ((rst = ftn_source_check_RxID_action()) != 0) return rst;
                    if ((rst = LC_Init("tx", dev, 0)) != 0) return rst;
                    if ((rst = LC_Send_L_prime("rx", dev, g_LC_Send_L_prime_receive_time)) != 0) return rst;
                    if ((rst = SKE_Send_Eks("tx", dev, 0)) != 0) return rst;
                    return ftn_source_check_repeater_action();
                // RepeaterAuth_Stream_Manage and the DUT's Stream_Ready (M')
                case FuncList_Indx.DVP_Send_RM: return ftn_source_repeater_stream_manage(ref stream_manage_flag);
                // The DUT must not send its ReceiverID_List upstream (watched by the steps that end the list).
                case FuncList_Indx.SET_CHECK_NOT_RCVLIST: return ftn_set_lv_check_not_RCVList();
                case FuncList_Indx.SET_SMNG_PARALLEL: return ftn_set_smng_parallel();
                // Encryption on after the upstream AKE; the downstream side decides the item.
                case FuncList_Indx.SOURCE_WSINK_END: return ftn_sourceWsink_end();
                // A repeater with no downstream device lists no receiver ID.
                case FuncList_Indx.NO_RXID_LIST_CHECK: set_checkReceiverId_List(false); return 0;
                default: return 1;
            }
        }

        /// <summary>
        /// Runs one step of the TE sink below a repeater DUT (Repeater_DownFunc_Indx): the 3A/3B
        /// items are the 1A/1B receiver and repeater tests (3B with the TE_3B_* topology), the 3C
        /// items run the TE as a plain receiver (3C-I), as the 1A/1B tests or as a repeater with
        /// the TE_3C* topology (3C-II), the rest are the side-information handshake helpers.
        /// 1 = unknown index.
        /// </summary>
        public uint TE_CallRepeaterSinkFunc(uint funcIndx, string excel_file_name, uint otp_num = 0, uint init_call = 1)
        {
            Repeater_DownFunc_Indx indx = (Repeater_DownFunc_Indx)funcIndx;
            switch (indx)
            {
                case Repeater_DownFunc_Indx.RepDown_3A_01: return sink_1A_01(excel_file_name, otp_num, init_call);
                case Repeater_DownFunc_Indx.RepDown_3A_02: return sink_1A_02(excel_file_name, otp_num, init_call);
                case Repeater_DownFunc_Indx.RepDown_3A_03: return sink_1A_08(excel_file_name, otp_num, init_call);
                case Repeater_DownFunc_Indx.RepDown_3A_04: return sink_1A_09(excel_file_name, otp_num, init_call);
                case Repeater_DownFunc_Indx.RepDown_3A_05: return sink_1A_11T1(excel_file_name, otp_num, init_call);
                case Repeater_DownFunc_Indx.RepDown_3A_05T2: return sink_1A_11T2(excel_file_name, otp_num, init_call);
                case Repeater_DownFunc_Indx.RepDown_3A_05T3: return sink_1A_11T3(excel_file_name, otp_num, init_call);
                case Repeater_DownFunc_Indx.RepDown_3A_06: return sink_1A_12(excel_file_name, otp_num, init_call);
                case Repeater_DownFunc_Indx.RepDown_3A_07T1: return sink_1A_13T1(excel_file_name, otp_num, init_call);
                case Repeater_DownFunc_Indx.RepDown_3A_07T2: return sink_1A_13T2(excel_file_name, otp_num, init_call);
                case Repeater_DownFunc_Indx.RepDown_3B_01a:
                case Repeater_DownFunc_Indx.RepDown_3B_01b: return rep_topology(g_TE_3B_CASCADE_DEPTH, g_TE_3B_DEVICE_COUNT, () => sink_1B_01(excel_file_name, otp_num, init_call));
                case Repeater_DownFunc_Indx.RepDown_3B_02: return rep_topology(g_TE_3B_CASCADE_DEPTH, g_TE_3B_DEVICE_COUNT, () => sink_1B_02(excel_file_name, otp_num, init_call));
                case Repeater_DownFunc_Indx.RepDown_3B_03a:
                case Repeater_DownFunc_Indx.RepDown_3B_03b: return rep_topology(g_TE_3B_CASCADE_DEPTH, g_TE_3B_DEVICE_COUNT, () => sink_1B_03(excel_file_name, otp_num, init_call));
                case Repeater_DownFunc_Indx.RepDown_3B_04: return rep_topology(g_TE_3B_CASCADE_DEPTH, g_TE_3B_DEVICE_COUNT, () => sink_1B_04(excel_file_name, otp_num, init_call));
                case Repeater_DownFunc_Indx.RepDown_3B_05: return rep_topology(g_TE_3B_CASCADE_DEPTH, g_TE_3B_DEVICE_COUNT, () => sink_1B_05(excel_file_name, otp_num, init_call));
                case Repeater_DownFunc_Indx.RepDown_3B_06: return rep_topology(g_TE_3B_CASCADE_DEPTH, g_TE_3B_DEVICE_COUNT, () => sink_1B_09(excel_file_name, otp_num, init_call));
                case Repeater_DownFunc_Indx.RepDown_3B_07T0: return rep_topology(g_TE_3B_CASCADE_DEPTH, g_TE_3B_DEVICE_COUNT, () => sink_1B_10T0(excel_file_name, otp_num, init_call));
                case Repeater_DownFunc_Indx.RepDown_3B_07T1: return rep_topology(g_TE_3B_CASCADE_DEPTH, g_TE_3B_DEVICE_COUNT, () => sink_1B_10T1(excel_file_name, otp_num, init_call));
                // 3C-12..15: HPD dropped after AKE_Init, km, the locality check or ks
                case Repeater_DownFunc_Indx.RepDown_3C_12: return sink_3C_12(excel_file_name, otp_num, sink_1A_03);
                case Repeater_DownFunc_Indx.RepDown_3C_13: return sink_3C_12(excel_file_name, otp_num, sink_1A_04);
                case Repeater_DownFunc_Indx.RepDown_3C_14: return sink_3C_12(excel_file_name, otp_num, sink_1A_05);
                case Repeater_DownFunc_Indx.RepDown_3C_15: return sink_3C_12(excel_file_name, otp_num, sink_1A_06);
                // 3C-16, 3C-17: ReceiverID_List withheld, invalid V'
                case Repeater_DownFunc_Indx.RepDown_3C_16: return rep_topology(g_TE_3C11_CASCADE_DEPTH, g_TE_3C11_DEVICE_COUNT, () => sink_1B_02(excel_file_name, otp_num, init_call));
                case Repeater_DownFunc_Indx.RepDown_3C_II_05: return rep_topology(g_TE_3C11_CASCADE_DEPTH, g_TE_3C11_DEVICE_COUNT, () => sink_1B_03(excel_file_name, otp_num, init_call));
                // 3C-18..21: DEVICE_COUNT, DEPTH, MAX_DEVS_EXCEEDED, MAX_CASCADE_EXCEEDED
                case Repeater_DownFunc_Indx.RepDown_3C_II_06: return sink_3C_II_list(excel_file_name, otp_num, g_TE_3C11_CASCADE_DEPTH, g_TE_3C18_DEVICE_COUNT, 0);
                case Repeater_DownFunc_Indx.RepDown_3C_II_07: return sink_3C_II_list(excel_file_name, otp_num, g_TE_3C19_CASCADE_DEPTH, g_TE_3C11_DEVICE_COUNT, 0);
                case Repeater_DownFunc_Indx.RepDown_3C_II_08: return sink_3C_II_list(excel_file_name, otp_num, g_TE_3C11_CASCADE_DEPTH, g_TE_3C11_DEVICE_COUNT, 1);
                case Repeater_DownFunc_Indx.RepDown_3C_II_09: return sink_3C_II_list(excel_file_name, otp_num, g_TE_3C11_CASCADE_DEPTH, g_TE_3C11_DEVICE_COUNT, 2);
                // 3C-23, 3C-24: HDCP2_0_REPEATER_DOWNSTREAM, HDCP1_DEVICE_DOWNSTREAM
                case Repeater_DownFunc_Indx.RepDown_3C_23: return sink_3C_II(excel_file_name, otp_num, 2);
                case Repeater_DownFunc_Indx.RepDown_3C_24: return sink_3C_II(excel_file_name, otp_num, 1);
                // 3C-25T1, 3C-25T2: invalid M', Stream_Ready withheld
                case Repeater_DownFunc_Indx.RepDown_3C_25T1: return rep_topology(g_TE_3C11_CASCADE_DEPTH, g_TE_3C11_DEVICE_COUNT, () => sink_1B_10T0(excel_file_name, otp_num, init_call));
                case Repeater_DownFunc_Indx.RepDown_3C_25T2: return rep_topology(g_TE_3C11_CASCADE_DEPTH, g_TE_3C11_DEVICE_COUNT, () => sink_1B_10T1(excel_file_name, otp_num, init_call));
                case Repeater_DownFunc_Indx.siderx_info_set: return side_rx_info_set(excel_file_name, otp_num, init_call);
                case Repeater_DownFunc_Indx.reset_side_rx_cr: return reset_side_rx_cr();
                case Repeater_DownFunc_Indx.run_sink_repeater: sink_script_init(); return run_sink_repeater(excel_file_name, otp_num);
                case Repeater_DownFunc_Indx.side_rx_done: return side_rx_done();
                case Repeater_DownFunc_Indx.sink_hdmi_disconnected: return sink_hdmi_disconnected();
                case Repeater_DownFunc_Indx.set_side_rx_ready: return set_side_rx_ready();
                case Repeater_DownFunc_Indx.sink_begin_test: return sink_init(excel_file_name, otp_num);
            }
            if (indx >= Repeater_DownFunc_Indx.RepDown_3C_I_01a && indx <= Repeater_DownFunc_Indx.RepDown_3C_I_07)
            {
                sink_script_init();
                return run_sink(excel_file_name, otp_num);
            }
            if (indx >= Repeater_DownFunc_Indx.RepDown_3C_II_01a && indx <= Repeater_DownFunc_Indx.RepDown_3C_II_09)
            {
                return sink_3C_II(excel_file_name, otp_num, 0);
            }
            return 1;
        }
    }
}
