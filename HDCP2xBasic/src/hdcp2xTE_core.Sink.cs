using System;
using System.Collections;
using System.Reflection;

namespace HDCP2xBasic
{
    public partial class hdcp2xTE_core
    {
        /// <summary>
        /// Receives AKE_Init (after a REAUTH_REQ or a restart, with the TE's decryption reset
        /// first). first &gt; 0 goes on through the whole regular procedure.
        /// </summary>
        public uint sink_STEP_1A_01_2(uint first, uint needHDCP_reset)
        {
            if (g_verbose > 0)
            {
                print_log(string.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, ""));
            }
            uint return_val = 0;
            if (needHDCP_reset != 0)
            {
                hdcp_disable(sink);
            }
            if ((return_val = AKE_Init("rx", sink, g_AKE_init_receive_time)) != 0)
            {
                return return_val;
            }
            if (first > 0)
            {
                return sink_STEP_1A_01_3(1);
            }
            return 0;
        }
        /// <summary>
        /// AKE_Send_Cert, then AKE_Stored_km (AKE_No_Stored_km too with g_TE_ALLOW_NOT_StoredKm),
        /// answered with H' (and pairing).
        /// </summary>
        public uint sink_STEP_1A_01_3(uint sub_call)
        {
            if (g_verbose > 0)
            {
                print_log(string.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, ""));
            }
            uint return_val = 0;
            if (AKE_Send_Cert("tx", sink, 0) != 0)
            {
                return Error_sink_test;
            }
            ArrayList msg_ID_array = new ArrayList() { msg_indx.AKE_Stored_km };
            if (g_TE_ALLOW_NOT_StoredKm != 0)
            {
                msg_ID_array.Add(msg_indx.AKE_No_Stored_km);
            }
            if ((return_val = sink_km_H_prime(msg_ID_array)) != 0)
            {
                return return_val;
            }
            if (sub_call > 0)
            {
                return sink_STEP_1A_01_4(1, 1);
            }
            return 0;
        }
        /// <summary>
        /// LC_Init (check: within g_LC_Init_receive_time) answered with L'.
        /// </summary>
        public uint sink_STEP_1A_01_4(uint sub_call, uint check)
        {
            if (g_verbose > 0)
            {
                print_log(string.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, ""));
            }
            uint return_val = 0;
            if ((return_val = LC_Init("rx", sink, g_LC_Init_receive_time)) != 0)
            {
                return return_val;
            }
            if (check != 0 && (return_val = time_check(sink, g_LC_Init_receive_time, "LC_Init")) != 0)
            {
                return return_val;
            }
            if ((return_val = LC_Send_L_prime("tx", sink, 0)) != 0)
            {
                return return_val;
            }
            if (sub_call > 0)
            {
                return sink_STEP_1A_01_5(1, check);
            }
            return 0;
        }
        /// <summary>
        /// SKE_Send_Eks, then the TE's decryption on; check waits for the DUT's encryption, which
        /// must not start before 200 ms.
        /// </summary>
        public uint sink_STEP_1A_01_5(uint sub_call, uint check)
        {
            if (g_verbose > 0)
            {
                print_log(string.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, ""));
            }
            uint return_val = 0;
            if ((return_val = SKE_Send_Eks("rx", sink, g_SKE_Send_Eks_receive_time)) != 0)
            {
                return return_val;
            }
            HDCP_EN("tx", sink, 0);
            if (check != 0)
            {
                return check_hdcp_enable(sink, 200, (int)g_time_out);
            }
            return 0;
        }
        /// <summary>
        /// Newly connected receiver: the DUT has to send AKE_No_Stored_km; the rest is regular.
        /// </summary>
        public uint sink_STEP_1A_02_1()
        {
            uint return_val = 0;
            if ((return_val = sink_km_H_prime(new ArrayList() { msg_indx.AKE_No_Stored_km })) != 0)
            {
                print_result(string.Format("Error: DUT has to send AKE_No_Stored_km (Ref-1A-2)\r\n"));
                return return_val;
            }
            return sink_STEP_1A_01_4(1, 1);
        }
        /// <summary>
        /// The certificate is withheld: the DUT has to restart with AKE_Init.
        /// </summary>
        public uint sink_STEP_1A_08_1()
        {
            return sink_irregular_reauth_check(2000, "Ref-1A-8");
        }
        /// <summary>
        /// The certificate goes out with a broken DCP LLC signature: the DUT has to restart.
        /// </summary>
        public uint sink_STEP_1A_09_1()
        {
            byte[] sig = new byte[1];
            FXintf.AHB_read_array(sink.ahb_sel, Certrx_Rx_ID + 521, 1, ref sig);
            FXintf.AHB_write_array(sink.ahb_sel, Certrx_Rx_ID + 521, 1, new byte[] { (byte)(sig[0] ^ 0xFF) });
            uint return_val = AKE_Send_Cert("tx", sink, 0);
            FXintf.AHB_write_array(sink.ahb_sel, Certrx_Rx_ID + 521, 1, sig);
            if (return_val != 0)
            {
                return Error_sink_test;
            }
            return sink_irregular_reauth_check(2000, "Ref-1A-9");
        }
        /// <summary>
        /// Invalid H' (lv_Invalid_H): the DUT has to restart.
        /// </summary>
        public uint sink_STEP_1A_11T1_1()
        {
            uint return_val = 0;
            if ((return_val = sink_STEP_1A_01_3(0)) != 0)
            {
                return return_val;
            }
            return sink_irregular_reauth_check(2000, "Ref-1A-11");
        }
        /// <summary>
        /// Paired receiver, H' withheld (sent late with lv_send_H): the DUT has to restart.
        /// </summary>
        public uint sink_STEP_1A_11T2_2()
        {
            return sink_H_prime_withheld(msg_indx.AKE_Stored_km, g_H_timeout_11T2);
        }
        /// <summary>
        /// Unpaired receiver, H' withheld (sent late with lv_send_H): the DUT has to restart.
        /// </summary>
        public uint sink_STEP_1A_11T3_3()
        {
            return sink_H_prime_withheld(msg_indx.AKE_No_Stored_km, g_H_timeout_11T3);
        }
        uint sink_H_prime_withheld(msg_indx km_msg, uint H_timeout)
        {
            uint return_val = 0;
            if (AKE_Send_Cert("tx", sink, 0) != 0)
            {
                return Error_sink_test;
            }
            if ((return_val = sink_km_H_prime(new ArrayList() { km_msg }, H_timeout)) != 0)
            {
                return return_val;
            }
            return sink_irregular_reauth_check(2000, "Ref-1A-11");
        }
        /// <summary>
        /// Pairing failure: an authentication without AKE_Send_Pairing_Info; after reconnecting,
        /// the DUT has to send AKE_No_Stored_km again.
        /// </summary>
        public uint sink_STEP_1A_12_1()
        {
            uint return_val = 0;
            if (AKE_Send_Cert("tx", sink, 0) != 0)
            {
                return Error_sink_test;
            }
            if ((return_val = sink_km_H_prime(new ArrayList() { msg_indx.AKE_No_Stored_km }, 0, 0)) != 0)
            {
                return return_val;
            }
            if ((return_val = sink_STEP_1A_01_4(1, 0)) != 0)
            {
                return return_val;
            }
            hdmi_disconnected(sink, 1);
            hdmi_connected(sink, 0, 1, 1);
            if ((return_val = sink_STEP_1A_01_2(0, 0)) != 0)
            {
                return return_val;
            }
            if (AKE_Send_Cert("tx", sink, 0) != 0)
            {
                return Error_sink_test;
            }
            return sink_STEP_1A_02_1();
        }
        /// <summary>
        /// Invalid L' (lv_Invalid_L): the DUT has to restart.
        /// </summary>
        public uint sink_STEP_1A_13T1_1()
        {
            uint return_val = 0;
            if ((return_val = sink_STEP_1A_01_4(0, 0)) != 0)
            {
                return return_val;
            }
            return sink_irregular_reauth_check(2000, "Ref-1A-13");
        }
        /// <summary>
        /// L' withheld (lv_not_send_L_8051; sent late with lv_send_L): the DUT has to restart.
        /// </summary>
        public uint sink_STEP_1A_13T2_3()
        {
            uint return_val = 0;
            if ((return_val = sink_STEP_1A_01_4(0, 0)) != 0)
            {
                return return_val;
            }
            if (lv_send_L != 0)
            {
                wait_ms(sink, g_L_timeout_13T2);
                lv_not_send_L_8051 = 0;
                lv_LC_Send_L_prime_r8051 = 0;
                LC_Send_L_prime("tx", sink, 0);
            }
            return sink_irregular_reauth_check(2000, "Ref-1A-13");
        }
        /// <summary>
        /// Receives one of the km messages in msgs and answers H' (after H_timeout ms, and then
        /// only with lv_send_H) and, after AKE_No_Stored_km, AKE_Send_Pairing_Info unless pairing
        /// is 0. Then sets the 8051's L' bits from lv_Invalid_L and lv_not_send_L_8051.
        /// </summary>
        uint sink_km_H_prime(ArrayList msgs, uint H_timeout = 0, uint pairing = 1)
        {
            uint received_msgID = 0;
            uint return_val = rx_msg_header(msgs, ref received_msgID, sink, g_AKE_Stored_km_receive_time, 1);
            if (return_val != 0)
            {
                return return_val;
            }
            if (received_msgID == msg_id[(int)msg_indx.AKE_Stored_km])
            {
                return_val = AKE_Stored_km("rx", sink, g_AKE_Stored_km_receive_time);
            }
            else
            {
                return_val = AKE_No_Stored_km("rx", sink, g_AKE_Stored_km_receive_time);
            }
            if (return_val != 0)
            {
                return return_val;
            }
            if (H_timeout != 0)
            {
                wait_ms(sink, H_timeout);
                if (lv_send_H == 0)
                {
                    return 0;
                }
            }
            if ((return_val = AKE_Send_H_prime("tx", sink, 0)) != 0)
            {
                return return_val;
            }
            if (pairing != 0 && received_msgID == msg_id[(int)msg_indx.AKE_No_Stored_km])
            {
                if ((return_val = AKE_Send_Pairing_Info("tx", sink, 0)) != 0)
                {
                    return return_val;
                }
            }
            FXintf.wregWrite(sink.regbase + C_RADDR, ((lv_Invalid_L != 0) ? SET : RESET) | (1u << CR_8051_Invalid_L));
            FXintf.wregWrite(sink.regbase + C_RADDR, ((lv_not_send_L_8051 != 0) ? SET : RESET) | (1u << CR_8051_not_send_L));
            return 0;
        }
        /// <summary>
        /// The replies of the TE receiver that run_sink_core follows, per received message:
        /// FuncList indexes to send, 33 = HDCP_EN (and the ReceiverID_List of a repeater), 44 =
        /// repeater end; the time list holds the arrival limits and the check_sink_end codes.
        /// </summary>
        uint sink_script_init()
        {
            foreach (string name in msg_name_by_ID)
            {
                sink_Action_list[name] = new uint[0];
                sink_Time_list[name] = new uint[0];
            }
            sink_Action_list["AKE_Init"] = new uint[] { (uint)msg_indx.AKE_Send_Cert };
            sink_Time_list["AKE_Init"] = new uint[] { 10000 };
            sink_Action_list["AKE_No_Stored_km"] = new uint[] { (uint)msg_indx.AKE_Send_H_prime, (uint)msg_indx.AKE_Send_Pairing_Info };
            sink_Time_list["AKE_No_Stored_km"] = new uint[] { 0, 0 };
            sink_Action_list["AKE_Stored_km"] = new uint[] { (uint)msg_indx.AKE_Send_H_prime };
            sink_Time_list["AKE_Stored_km"] = new uint[] { 0 };
            sink_Action_list["LC_Init"] = new uint[] { (uint)msg_indx.LC_Send_L_prime };
            sink_Time_list["LC_Init"] = new uint[] { 0 };
            sink_Action_list["SKE_Send_Eks"] = new uint[] { 33 };
            sink_Time_list["SKE_Send_Eks"] = new uint[] { 1 };
            sink_Action_list["RepeaterAuth_Send_Ack"] = new uint[] { 44 };
            sink_Time_list["RepeaterAuth_Send_Ack"] = new uint[] { 1 };
            sink_Action_list["RepeaterAuth_Stream_Manage"] = new uint[] { (uint)msg_indx.RepeaterAuth_Stream_Ready, 44 };
            sink_Time_list["RepeaterAuth_Stream_Manage"] = new uint[] { 0, 1 };
            return 0;
        }

        //-------------------------------------------------------
        // 1B: TE sink as a repeater with g_TE_1B_DEVICE_COUNT downstream devices
        //-------------------------------------------------------
        /// <summary>
        /// Starts the TE sink as a repeater and runs the regular procedure through SKE_Send_Eks.
        /// </summary>
        uint sink_1B_begin(string excel_file_name, uint otp_num, uint init_call)
        {
            if (init_call > 0)
            {
                sink_init(excel_file_name, otp_num);
            }
            sink_set_repeater(g_TE_1B_CASCADE_DEPTH, g_TE_1B_DEVICE_COUNT);
            return sink_STEP_1A_01_2(1, 0);
        }
        /// <summary>
        /// The TE sink becomes a repeater with depth and count below it.
        /// </summary>
        void sink_set_repeater(uint depth, uint count)
        {
            lv_REPEATER = 1;
            lv_CASCADE_DEPTH = depth;
            lv_DEVICE_COUNT = count;
            FXintf.AHB_write_array(sink.ahb_sel, RxCaps_addr + 2, 1, new byte[] { 0x01 });    // REPEATER
        }
        /// <summary>
        /// ReceiverID_List, the DUT's Ack, its Stream_Manage and (ready &gt; 0) Stream_Ready.
        /// </summary>
        uint sink_1B_list_stream(uint ready = 1)
        {
            uint return_val = 0;
            if ((return_val = RepeaterAuth_Send_ReceiverID_List("tx", sink, 0)) != 0)
            {
                return return_val;
            }
            if ((return_val = RepeaterAuth_Send_Ack("rx", sink, g_RepeaterAuth_Send_Ack_receive_time)) != 0)
            {
                return return_val;
            }
            if ((return_val = RepeaterAuth_Stream_Manage("rx", sink, g_RepeaterAuth_Stream_Manage_receive_time)) != 0)
            {
                return return_val;
            }
            if (ready > 0)
            {
                return RepeaterAuth_Stream_Ready("tx", sink, 0);
            }
            return 0;
        }
        public uint sink_1B_01(string excel_file_name, uint otp_num = 0, uint init_call = 1)
        {
            uint return_val = 0;
            if ((return_val = sink_1B_begin(excel_file_name, otp_num, init_call)) != 0)
            {
                return return_val;
            }
            return sink_1B_list_stream();
        }
        /// <summary>
        /// The ReceiverID_List is withheld: the DUT has to restart after its 3 s.
        /// </summary>
        public uint sink_1B_02(string excel_file_name, uint otp_num = 0, uint init_call = 1)
        {
            uint return_val = 0;
            if ((return_val = sink_1B_begin(excel_file_name, otp_num, init_call)) != 0)
            {
                return return_val;
            }
            return sink_irregular_reauth_check(3000 + g_V_timeout_02T2, "Ref-1B-2");
        }
        /// <summary>
        /// The regular procedure through SKE_Send_Eks, then a ReceiverID_List that flag makes
        /// irregular (invalid V', MAX_DEVS_EXCEEDED, MAX_CASCADE_EXCEEDED, seq_num_V 1 instead of
        /// 0): the DUT has to restart.
        /// </summary>
        uint sink_1B_irregular_list(string excel_file_name, uint otp_num, uint init_call, ref uint flag)
        {
            uint return_val = 0;
            if ((return_val = sink_1B_begin(excel_file_name, otp_num, init_call)) != 0)
            {
                return return_val;
            }
            flag = 1;
            return Send_RepeaterAuth_Send_ReceiverID_List_reauth_check();
        }
        public uint sink_1B_03(string excel_file_name, uint otp_num = 0, uint init_call = 1)
        {
            return sink_1B_irregular_list(excel_file_name, otp_num, init_call, ref lv_Invalid_V);
        }
        public uint sink_1B_04(string excel_file_name, uint otp_num = 0, uint init_call = 1)
        {
            return sink_1B_irregular_list(excel_file_name, otp_num, init_call, ref lv_MAX_DEVS_EXCEEDED);
        }
        public uint sink_1B_05(string excel_file_name, uint otp_num = 0, uint init_call = 1)
        {
            return sink_1B_irregular_list(excel_file_name, otp_num, init_call, ref lv_MAX_CASCADE_EXCEEDED);
        }
        public uint sink_1B_06(string excel_file_name, uint otp_num = 0, uint init_call = 1)
        {
            return sink_1B_irregular_list(excel_file_name, otp_num, init_call, ref lv_Seq_num_V_inc);
        }
        /// <summary>
        /// Regular procedure, HPD toggle, and the regular procedure again.
        /// </summary>
        public uint sink_1B_07(string excel_file_name, uint otp_num = 0, uint init_call = 1)
        {
            uint return_val = 0;
            if ((return_val = sink_1B_01(excel_file_name, otp_num, init_call)) != 0)
            {
                return return_val;
            }
            hdmi_disconnected(sink, 1);
            hdmi_connected(sink, 0, 1, 1);
            if ((return_val = sink_STEP_1A_01_2(1, 0)) != 0)
            {
                print_result(string.Format("Error: DUT does not restart Authentication and Key Exchange (Ref-1B-7)\r\n"));
                return return_val;
            }
            return sink_1B_list_stream();
        }
        /// <summary>
        /// Regular procedure, REAUTH_REQ, and the regular procedure again.
        /// </summary>
        public uint sink_1B_08(string excel_file_name, uint otp_num = 0, uint init_call = 1)
        {
            uint return_val = 0;
            if ((return_val = sink_1B_01(excel_file_name, otp_num, init_call)) != 0)
            {
                return return_val;
            }
            if ((return_val = send_REAUTH_REQ()) != 0)
            {
                return Error_sink_test;
            }
            if ((return_val = sink_STEP_1A_01_2(1, 1)) != 0)
            {
                return return_val;
            }
            return sink_1B_list_stream();
        }
        /// <summary>
        /// After a regular list, a list whose seq_num_V has rolled over to 0: the DUT has to
        /// restart.
        /// </summary>
        public uint sink_1B_09(string excel_file_name, uint otp_num = 0, uint init_call = 1)
        {
            uint return_val = 0;
            if ((return_val = sink_1B_01(excel_file_name, otp_num, init_call)) != 0)
            {
                return return_val;
            }
            Seq_num_V = 0x1000000;
            return Send_RepeaterAuth_Send_ReceiverID_List_reauth_check();
        }
        /// <summary>
        /// The 8051 answers Stream_Manage with an invalid M': the DUT has to restart.
        /// </summary>
        public uint sink_1B_10T0(string excel_file_name, uint otp_num = 0, uint init_call = 1)
        {
            return sink_1B_irregular_M(excel_file_name, otp_num, init_call, ref lv_Invalid_M, CR_8051_Invalid_M, 1);
        }
        /// <summary>
        /// Stream_Ready is withheld: the DUT has to restart.
        /// </summary>
        public uint sink_1B_10T1(string excel_file_name, uint otp_num = 0, uint init_call = 1)
        {
            return sink_1B_irregular_M(excel_file_name, otp_num, init_call, ref lv_not_send_M_8051, CR_8051_not_send_M, 0);
        }
        uint sink_1B_irregular_M(string excel_file_name, uint otp_num, uint init_call, ref uint flag, int cr_8051_bit, uint ready)
        {
            uint return_val = 0;
            if ((return_val = sink_1B_begin(excel_file_name, otp_num, init_call)) != 0)
            {
                return return_val;
            }
            flag = 1;
            FXintf.wregWrite(sink.regbase + C_RADDR, SET | (1u << cr_8051_bit));
            if ((return_val = sink_1B_list_stream(ready)) != 0)
            {
                return return_val;
            }
            return sink_irregular_reauth_check(2000 + g_M_timeout_10T2, "Ref-1B-10");
        }
    
        //-------------------------------------------------------
        // 3A-3C: TE sink below a repeater DUT (TE_CallRepeaterSinkFunc)
        //-------------------------------------------------------
        /// <summary>
        /// Runs a 1B body with the TE repeater's topology of the 3B or 3C settings in place of
        /// TE_1B_*.
        /// </summary>
        uint rep_topology(uint depth, uint count, Func<uint> body)
        {
            uint depth_1B = g_TE_1B_CASCADE_DEPTH, count_1B = g_TE_1B_DEVICE_COUNT;
            g_TE_1B_CASCADE_DEPTH = depth;
            g_TE_1B_DEVICE_COUNT = count;
            try
            {
                return body();
            }
            finally
            {
                g_TE_1B_CASCADE_DEPTH = depth_1B;
                g_TE_1B_DEVICE_COUNT = count_1B;
            }
        }
        /// <summary>
        /// 3C-12..15: the TE sink as a repeater (TE_3C12_*) drops HPD as the 1A body does; after
        /// the DUT's restart the authentication goes on to the end as a repeater.
        /// </summary>
        uint sink_3C_12(string excel_file_name, uint otp_num, Func<string, uint, uint, uint, uint> sink_1A_disconnect)
        {
            uint return_val = 0;
            sink_init(excel_file_name, otp_num);
            sink_set_repeater(g_TE_3C12_CASCADE_DEPTH, g_TE_3C12_DEVICE_COUNT);
            if ((return_val = sink_1A_disconnect(excel_file_name, otp_num, 0, 1)) != 0)
            {
                return return_val;
            }
            if ((return_val = sink_STEP_1A_01_3(1)) != 0)
            {
                return return_val;
            }
            return sink_1B_list_stream();
        }
        /// <summary>
        /// 3C-11, 3C-23..25: the TE sink as a repeater (TE_3C11_*) under sink_script_init's
        /// script. flags sets HDCP2_0_REPEATER_DOWNSTREAM (2) or HDCP1_DEVICE_DOWNSTREAM (1) in its
        /// RxInfo, and the upstream side then expects the DUT's RxInfo one level and one device
        /// up with the same flags (the list sets HDCP1_DEVICE_DOWNSTREAM with facsimile keys).
        /// </summary>
        uint sink_3C_II(string excel_file_name, uint otp_num, uint flags)
        {
            sink_script_init();
            sink_init(excel_file_name, otp_num);
            sink_set_repeater(g_TE_3C11_CASCADE_DEPTH, g_TE_3C11_DEVICE_COUNT);
            lv_PRESENT_HDCP2_0 = (flags >> 1) & 1;
            lv_PRESENT_HDCP1_X = flags & 1;
            if (flags != 0)
            {
                side_rx_info_set(excel_file_name, (1u << RSI_RXINFO_CHECK) | ((lv_CASCADE_DEPTH + 1) << 9) | ((lv_DEVICE_COUNT + 1) << 4) | flags | ((g_UseTestKey != 0) ? 1u : 0u));
            }
            return run_sink_core(0);
        }
        /// <summary>
        /// 3C-18..21: the regular procedure through SKE_Send_Eks, then the list of the TE repeater
        /// (depth, count; exc 1 sets MAX_DEVS_EXCEEDED, 2 MAX_CASCADE_EXCEEDED) and the check that
        /// HDCP is disabled.
        /// </summary>
        uint sink_3C_II_list(string excel_file_name, uint otp_num, uint depth, uint count, uint exc)
        {
            uint return_val = 0;
            sink_init(excel_file_name, otp_num);
            sink_set_repeater(depth, count);
            if ((return_val = sink_STEP_1A_01_2(1, 0)) != 0)
            {
                return return_val;
            }
            lv_MAX_DEVS_EXCEEDED = exc & 1;
            lv_MAX_CASCADE_EXCEEDED = exc >> 1;
            return Send_RepeaterAuth_Send_ReceiverID_List_reauth_check(1);
        }
    }
}
