/*
 * Drives the receiver side of an HDCP 2.x test: it sets up the receiver hardware through FXintf
 * register and AHB writes, then either replays a scripted exchange or runs one 1A test item.
 * run_sink and its repeater wrappers call sink_init and then run_sink_core, which loops on
 * rx_msg_header, passes each message to msg_func, and walks that message's paired action and time
 * lists. The sink_1A_* entry points may run sink_init first, then chain sink_STEP_* calls and
 * return the first nonzero code. Shared fields such as start_time, the lv_* flags,
 * g_WriteAkeInitCount, Rrx and the RxCaps bytes carry state between calls. Callers that pass
 * init_call = 0 depend on an earlier sink_init.
 */
using System;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Collections;
using System.Security.Cryptography;


namespace HDCP2xBasic
{
    public partial class hdcp2xTE_core
    {
        /// <summary>
        /// Clears lv_smng_parallel and always returns 0, so it can sit in a chain of
        /// status-returning calls.
        /// </summary>
        uint ftn_reset_smng_parallel()
        {
            lv_smng_parallel = 0;
            return (0);
        }
        /////////////////////
        public uint set_self_test(uint self_test)
        {
            // Bit position of the control flag inside register 0 (0x000d is bit 13).
            int HDCP_Control = 0x000d;
            // The value is kept in g_self_test as well as written to hardware.
            g_self_test = self_test;
            uint rdata = FXintf.wregRead(0);
            // Read-modify-write that changes only bit 13. For example, self_test = 1 and rdata =
            // 0x00000001 give 0x00002001. Only 0 or 1 keeps the change to bit 13; a larger value
            // would also set bits above it.
            rdata = (rdata & ~(1u << HDCP_Control)) | (g_self_test << HDCP_Control);
            FXintf.wregWrite(0, rdata);
            return (0);
        }
        /////////////////////////////////////////////////////////////////////
        uint check_sink_end(uint sink_end_arg, uint forever = 1)
        {
            // When forever is nonzero this returns 0 and does nothing, so a forever run never ends
            // here. When forever is 0, code 1 calls sink_done and returns 1, which tells
            // run_sink_core to stop with success. Code 2 waits for a key and code 3 calls
            // msg_trig_init. Both return 0, so the action loop goes on. Any other code also
            // returns 0 and does nothing.
            if (forever == 0)
            {
                if (sink_end_arg == 1)
                {
                    sink_done();
                    return (1);
                }
                else if (sink_end_arg == 2)
                {
                    wait_key_in();
                }
                else if (sink_end_arg == 3)
                {
                    msg_trig_init(sink);
                }
            }
            return (0);
        }
        ///////////////////////////
        uint run_sink_core(uint forever = 1)
        {
            if (g_verbose > 0)
            {
                print_log(string.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, ""));
            }
            // Counts processed messages. It also counts messages whose receive handler failed, so
            // retries use up the same budget.
            uint iterate = 0;
            ArrayList msg_ID_array = new ArrayList();
            uint received_msgID = 0;
            uint return_val = 0;

            // Timing base for the per-action time checks. It is reset after each generic action
            // and by action code 1.
            start_time = get_time_ms(sink, REAL_TIME_ADDR);

            while (true)
            {
                received_msgID = 0;//HDCP out of RESET
                // Waits up to g_time_out for the next message header and stores its ID in
                // received_msgID. A nonzero result ends the whole run through sink_done.
                return_val = rx_msg_header(msg_ID_array, ref received_msgID, sink, g_time_out);
                if (return_val != 0)
                {
                    sink_done(return_val);
                    return return_val;
                }
                // The check runs after a header arrives, so messages with iterate 0 through 40 are
                // handled. The 42nd header sees iterate = 41 and fails, and the log reports 40.
                if (iterate > 40)
                {
                    print_log(string.Format("Error: iteration exceeded {0}\r\n", iterate - 1));
                    return sink_done(Error_time_check);
                }
                print_log(string.Format("{1,-4}iteration = {0}\r\n", iterate, ""));
                // Taken once per received message. Every time check for this message measures from
                // the last start_time reset to this arrival, not to the action being run.
                end_time = get_time_ms(sink, REAL_TIME_ADDR);
                // IDs 0 to 20 index msg_func and the name table. Because received_msgID is
                // unsigned, any value of 21 or more goes to the illegal-message branch.
                if (received_msgID < 21)    //for EAV
                {
                    // A nonzero result from the receive handler skips all actions for this message
                    // and waits for the next header. It does not call sink_done.
                    var result = msg_func[received_msgID]("rx", sink,g_time_out);
                    if (result != 0)
                    {
                        iterate++;
                        continue;
                    }
                    // sink_Action_list and sink_Time_list are parallel lists keyed by message
                    // name. Entry i of the time list is the argument for action i: an end code, a
                    // delay, or a time limit. Codes 49, 33, 44, 45 and 1 are handled inline; any
                    // other code is sent through FuncList.
                    for (uint i = 0; i < sink_Action_list[msg_name_by_ID[received_msgID]].Count(); i++)
                    {
                        // Action 49 passes the paired time value to check_sink_end as an end code.
                        // A nonzero result ends the run with 0.
                        if (sink_Action_list[msg_name_by_ID[received_msgID]][i] == 49)//for EAV
                        {
                            if (check_sink_end(sink_Time_list[msg_name_by_ID[received_msgID]][i], forever) != 0)
                            {
                                print_log(string.Format("SINK_END\r\n"));
                                return 0;
                            }
                            continue;
                        }
                        else if (sink_Action_list[msg_name_by_ID[received_msgID]][i] == 33)
                        {
                            // Action 33 tests bit 0 of RxCaps byte 2, which run_sink sets from its
                            // repeat argument. If the bit is set, HDCP_EN is sent and then the
                            // receiver ID list. If it is clear, only HDCP_EN is sent and the
                            // paired value goes to check_sink_end.
                            uint check_var = FXintf.AHBReadByte(sink.ahb_sel, RxCaps_addr + 2) & 0x1;
                            if (check_var != 0)
                            {
                                // An HDCP_EN error returns at once without calling sink_done. A
                                // receiver ID list error does call sink_done.
                                return_val = HDCP_EN("tx", sink, 0);
                                if (return_val != 0) return return_val;
                                return_val = RepeaterAuth_Send_ReceiverID_List("tx", sink, 0);
                                if (return_val != 0)
                                {
                                    sink_done(return_val);
                                    return return_val;
                                }
                            }
                            else
                            {
                                return_val = HDCP_EN("tx", sink, 0);
                                if (return_val != 0) return return_val;

                                if (check_sink_end(sink_Time_list[msg_name_by_ID[received_msgID]][i], forever) != 0)
                                {
                                    print_log(string.Format("{1,-4}check_sink_end({0})\r\n", forever, ""));

                                    return 0;
                                }
                            }
                            continue;
                        }
                        else if (sink_Action_list[msg_name_by_ID[received_msgID]][i] == 44)
                        {
                            // Action 44 acts only once RepeaterAuth_Send_Ack_rcv is nonzero and
                            // either a stream-manage message has been received or
                            // not_check_RepeaterAuth_Stream_Manage_rcv is 1. With that flag set,
                            // the run returns 0 at once whatever forever is. Otherwise the paired
                            // value is tried as an end code. If the condition is not met, the
                            // action is skipped.
                            if (RepeaterAuth_Send_Ack_rcv != 0 && (RepeaterAuth_Stream_Manage_rcv != 0 || not_check_RepeaterAuth_Stream_Manage_rcv == 1))
                            {
                                if (not_check_RepeaterAuth_Stream_Manage_rcv == 1)
                                {
                                    print_log(string.Format("{0,-4}Begin to Check RepeaterAuth_Stream_Manage\r\n", ""));

                                    return 0;
                                }
                                else if (check_sink_end(sink_Time_list[msg_name_by_ID[received_msgID]][i], forever) != 0)
                                {
                                    print_log(string.Format("{0,-4}Repeater SINK_END\r\n", ""));

                                    return 0;
                                }
                            }
                            continue;
                        }
                        else if (sink_Action_list[msg_name_by_ID[received_msgID]][i] == 45)
                        {
                            // Action 45 waits for the paired number of milliseconds. start_time is
                            // not reset, so the wait counts toward the next time check.
                            wait_ms(sink, sink_Time_list[msg_name_by_ID[received_msgID]][i]);
                            continue;
                        }
                        else if (sink_Action_list[msg_name_by_ID[received_msgID]][i] == 1)
                        {
                            // Action 1 only restarts the timing base and sends nothing.
                            start_time = get_time_ms(sink, REAL_TIME_ADDR);
                            continue;
                        }

                        // A zero time value turns off the check. sink_time_check fails only for
                        // AKE_Init and SKE_Send_Eks arrivals that are later than the limit.
                        if (sink_Time_list[msg_name_by_ID[received_msgID]][i] > 0)
                        {
                            if ((return_val = sink_time_check(msg_name_by_ID[received_msgID], sink_Time_list[msg_name_by_ID[received_msgID]][i], (uint)(end_time - start_time))) != 0)
                            {
                                sink_done(Error_time_check);
                                return Error_time_check;
                            }
                        }

                        // Generic actions are sent through FuncList with a zero timeout. The
                        // action code is the index into that table.
                        return_val = FuncList[sink_Action_list[msg_name_by_ID[received_msgID]][i]]("tx", sink, 0);

                        if (return_val != 0)
                        {
                            // sink_done runs before the masking below, so the error is logged and
                            // DDC triggering is cleared even when the run then goes on.
                            sink_done(return_val);

                            // With g_Not_stop_hdcp_disable_error set, the Error_hdcp_disable bit
                            // is dropped. An error made of only that bit lets the action loop
                            // continue, while any other bits still end the run.
                            if (g_Not_stop_hdcp_disable_error != 0)
                            {
                                return_val = return_val & ~Error_hdcp_disable;
                            }
                            if (return_val != 0)
                            {
                                return return_val;
                            }
                        }
                        // Restarting the base after each sent action means the next arrival is
                        // timed from the end of this action.
                        start_time = get_time_ms(sink, REAL_TIME_ADDR);
                    }
                }
                else
                {
                    // Any ID of 21 or more ends the run with Error_receive_illegal_msgID.
                    print_result(string.Format("Error: Received illegal message({0})!!!\r\n", received_msgID));
                    sink_done(Error_receive_illegal_msgID);
                    return Error_receive_illegal_msgID;
                }
                iterate++;
            }
        }
        ///////////////
        uint run_sink(string excel_file_name, uint otp_num = 0, uint repeat = 0, uint forever = 0)
        {
            if (g_verbose > 0)
            {
                print_log(string.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, ""));
            }
            // sink_init writes RxCaps as three bytes with byte 2 set to zero. The repeater byte
            // written next must come after it, or it would be overwritten.
            sink_init(excel_file_name, otp_num);
            lv_REPEATER = repeat;
            // Byte 2 of RxCaps holds the repeat flag. For repeat = 1, bit 0 is set, and action 33
            // later reads that bit.
            FXintf.AHB_write_array(sink.ahb_sel, RxCaps_addr + 2, 1, new byte[] { (byte)repeat });    // RxCaps REPEATER
            // Cascade depth and device count start at zero for each run.
            lv_CASCADE_DEPTH = 0;
            lv_DEVICE_COUNT = 0;
            return run_sink_core(forever);
        }
        uint run_sink_repeater(string excel_file_name, uint otp_num)
        {
            if (g_verbose > 0)
            {
                print_log(string.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, ""));
            }
            // Same as run_sink with repeat = 1 and forever = 0, so end codes in the script can
            // still stop the run.
            return run_sink(excel_file_name, otp_num, 1);
        }
        uint run_sink_repeater_forever(string excel_file_name, uint otp_num = 0)
        {
            if (g_verbose > 0)
            {
                print_log(string.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, ""));
            }
            // Passes forever = 1, so check_sink_end never stops the run. The run ends only on an
            // error, the iteration limit, or action 44 with
            // not_check_RepeaterAuth_Stream_Manage_rcv set.
            return run_sink(excel_file_name, otp_num, 1, 1);
        }
        ///////////////
        uint sink_time_check(string rx_msg_name, uint req_time, uint real_time)
        {
            // A zero limit or an arrival within the limit passes. For example, req_time = 10000
            // with real_time = 10500 fails for AKE_Init, while the same numbers for any other
            // message name return 0.
            if (req_time > 0 && real_time > req_time)
            {
                if (rx_msg_name == "AKE_Init")
                {
                    print_result(string.Format("Error(sink_time_check): AKE_Init has to be arrived in 10seconds\r\n"));
                    return Error_sink_test;
                }
                else if (rx_msg_name == "SKE_Send_Eks")
                {
                    print_result(string.Format("Error(sink_time_check): SKE_Send_Eks has to be arrived in 10seconds\r\n"));
                    return Error_sink_test;
                }
            }
            return 0;
        }
        ///////////////////////////////////////
        public void set_checkReceiverId_List(bool bchecked)
        {
            // Sets bCheckReceiverId_List from the caller's flag.
            bCheckReceiverId_List = bchecked;
        }
        /////////////////////////////////////
        public int get_sink_otp()
        {
            return sink_current_otp;
        }
        public void set_sink_otp(int otp)
        {
            // sink_init overwrites this value with its otp_num argument, so a value set before
            // sink_init is lost.
            sink_current_otp = otp;
        }
        public uint edid_init()
        {
            uint addr;
            // EDID output stays disabled while the memory is loaded; it is turned on only by the
            // final write.
            reg_edid_en = 0;
            // Loads the first 128-byte block from g_Edid into memory addresses 0 to 127.
            for (addr = 0; addr < 128; addr++)
            {
                reg_blk_mem_edid_we = 0;
                reg_edid_rw_en = 1;
                reg_blk_mem_edid_addr = addr;
                reg_blk_mem_edid_din = g_Edid[addr];
                // Register layout: bit 31 is write enable, bit 30 is read/write access, bit 29 is
                // EDID enable, the address starts at bit 16 and the data sits in the low bits.
                // This first write sets the address and data with write enable low.
                FXintf.wregWrite(EdidMemAddr, (
                    (reg_blk_mem_edid_we << 31) |
                    (reg_edid_rw_en << 30) |
                    (reg_edid_en << 29) |
                    (reg_blk_mem_edid_addr << 16) |
                    reg_blk_mem_edid_din
                    ));
                // The second write raises write enable with the same address and data, so each
                // byte takes two register writes. For example, address 5 with data 0x12 gives
                // 0x40050012 and then 0xC0050012.
                reg_blk_mem_edid_we = 1;
                FXintf.wregWrite(EdidMemAddr, (
                    (reg_blk_mem_edid_we << 31) |
                    (reg_edid_rw_en << 30) |
                    (reg_edid_en << 29) |
                    (reg_blk_mem_edid_addr << 16) |
                    reg_blk_mem_edid_din
                    ));
            }
            // Loads the 128-byte extension block from g_EdidExtHDMI into memory addresses 128 to
            // 255.
            for (addr = 0; addr < 128; addr++)
            {
                reg_blk_mem_edid_we = 0;
                reg_edid_rw_en = 1;
                reg_blk_mem_edid_addr = 128 + addr;
                reg_blk_mem_edid_din = g_EdidExtHDMI[addr];
                FXintf.wregWrite(EdidMemAddr,
                    ((reg_blk_mem_edid_we << 31) |
                    (reg_edid_rw_en << 30) |
                    (reg_edid_en << 29) |
                    (reg_blk_mem_edid_addr << 16) |
                    reg_blk_mem_edid_din
                    ));
                reg_blk_mem_edid_we = 1;
                FXintf.wregWrite(EdidMemAddr, (
                    (reg_blk_mem_edid_we << 31) |
                    (reg_edid_rw_en << 30) |
                    (reg_edid_en << 29) |
                    (reg_blk_mem_edid_addr << 16) |
                    reg_blk_mem_edid_din
                    ));
            }

            // The final write turns off memory access and sets EDID enable. Write enable, address
            // and data keep their last loop values: 1, 255 and the last extension byte.
            reg_edid_rw_en = 0;
            reg_edid_en = 1;
            FXintf.wregWrite(EdidMemAddr, (
                (reg_blk_mem_edid_we << 31) |
                (reg_edid_rw_en << 30) |
                (reg_edid_en << 29) |
                (reg_blk_mem_edid_addr << 16) |
                reg_blk_mem_edid_din
                ));
            return (0);
        }
        ///////////////////////////
        public uint sink_init(string excel_file_name, uint otp_num = 0, uint not_set_rx_ready = 0)
        {
            if (g_verbose > 0)
            {
                print_log(string.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, ""));
            }
            // The receive side is reset before the configuration is read and the hardware is set
            // up.
            reset_side_rx_cr();

            // Keeps the chosen OTP index; later in this method it selects which test Rrx is used.
            sink_current_otp = (int)otp_num;

            configure_run(excel_file_name, otp_num);

            if (g_config_verbose > 0)
            {
                print_log(string.Format("-- =================================================\r\n"));
            }
            // Waits one second and then drops any message header already captured, so the coming
            // exchange starts without a leftover message.
            wait_ms(sink, 1000);
            rx_msg_header_clear(sink);

            // With random generation on and test keys off, every byte of Rrx gets fresh random
            // data. With test keys on, TestRrx0 is used for OTP 0 and TestRrx1 for any other
            // index. If neither flag is set, Rrx keeps its earlier contents.
            if (g_rand_gen != 0 && g_UseTestKey == 0)
            {
                using (RNGCryptoServiceProvider rand = new RNGCryptoServiceProvider())
                {
                    rand.GetBytes(Rrx);
                }
            }
            else if (g_UseTestKey != 0)
            {
                if (sink_current_otp == 0)
                {
                    for (int i = 0; i < 8; i++)
                    {
                        Rrx[i] = TestRrx0[i];
                    }
                }
                else
                {
                    for (int i = 0; i < 8; i++)
                    {
                        Rrx[i] = TestRrx1[i];
                    }
                }
            }
            // Only the first 8 bytes of Rrx go to the receiver at Rrx_addr.
            FXintf.AHB_write_array(sink.ahb_sel, Rrx_addr, 8, Rrx);//set Rrx
            // Byte 2 starts at zero; run_sink writes the repeater flag there after this method
            // returns.
            byte[] RxCaps = new byte[] { 0x02, 0x00, 0x00 };
            FXintf.AHB_write_array(sink.ahb_sel, RxCaps_addr, 3, RxCaps);
            // The DDC trigger, the one-time EDID load and the register setup below all run between
            // the disconnect and the reconnect.
            hdmi_disconnected(sink, 1);
            trig_ddc(sink, g_trig_ddc_addr);
            // g_Edid_Initialized makes the EDID load run only once, so later calls reuse what is
            // already in memory.
            if (!g_Edid_Initialized)
            {
                edid_init();
                g_Edid_Initialized = true;
            }
            // Sets the low four bits of the video status register and keeps the upper 28 bits.
            FXintf.wregWrite(VideoStatusAddr, ((FXintf.wregRead(VideoStatusAddr) & 0xfffffff0) | 15));
            FXintf.wregWrite(RxCtrlRegAddr, 0x0);

            // not_set_rx_ready is passed to hdmi_connected as its second argument.
            hdmi_connected(sink, (int)not_set_rx_ready, 0, 1);

            // Restarts the count that sink_1A_04 checks against g_authe_count.
            g_WriteAkeInitCount = 0;
            return 0;
        }
        /////////////

        uint sink_done(uint error = 0)
        {
            if (g_verbose > 0)
            {
                print_log(string.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, ""));
            }
            // Turns off DDC triggering and logs the error code.
            trig_ddc(sink, 0);
            print_error(error);
            // Returns its argument unchanged, so callers can write return sink_done(code).
            return error;
        }
        //////////////////////////
        public uint sink_irregular_reauth_check(uint time_out = 2000, string Error_id = "Ref-1A-1")
        {
            if (g_verbose > 0)
            {
                print_log(string.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, ""));
            }
            // Expects a restarted authentication. A RepeaterAuth_Stream_Manage may come first. If
            // so, it is cleared and the receiver waits once more for AKE_Init.
            ArrayList msg_ID_array = new ArrayList() { msg_indx.AKE_Init };
            uint received_msgID = 0;
            // rx_msg_header reports the wire ID, so each result is compared through the msg_id
            // table and not against the msg_indx value.
            uint res_receive = rx_msg_header(msg_ID_array, ref received_msgID, sink, time_out);    //AKE_Init
            if (received_msgID == msg_id[(int)msg_indx.RepeaterAuth_Stream_Manage])
            {
                rx_msg_header_clear(sink);
                received_msgID = 0;
                res_receive = rx_msg_header(msg_ID_array, ref received_msgID, sink, time_out);    //AKE_Init
            }
            // A receive error or any other message after the one allowed retry fails the item with
            // Error_sink_test.
            if (res_receive != 0 || received_msgID != msg_id[(int)msg_indx.AKE_Init])
            {
                print_result(string.Format("Error: DUT has to send AKE_Init (Ref-1A-1)\r\n"));
                return Error_sink_test;
            }
            print_log(string.Format("{0,-4}AKE_Init received\r\n", ""));
            // After the restart is confirmed, the exchange continues from step 1A_01_2.
            return sink_STEP_1A_01_2(0, 1);      // needHDCP_reset = 1
        }
        /////////////////////////////////////
        public uint send_REAUTH_REQ()
        {
            if (g_verbose > 0)
            {
                print_log(string.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, ""));
            }
            uint return_val = 0;
            // Stale headers are cleared first, so only an AKE_Init sent after the request counts.
            rx_msg_header_clear(sink);
            hdcp_set_REAUTH_REQ(sink);
            ArrayList msg_ID_array = new ArrayList() { msg_indx.AKE_Init };
            uint received_msgID = 0;
            uint result = rx_msg_header(msg_ID_array, ref received_msgID, sink, g_time_out);    //AKE_Init
            // A failure here returns 1, not Error_sink_test.
            if (result != 0 || received_msgID != msg_id[(int)msg_indx.AKE_Init])
            {
                return_val = 1;
            }
            // The 33 ms wait happens on success and on failure alike.
            wait_ms(sink, 33);
            return return_val;
        }
        /////
        public uint Send_RepeaterAuth_Send_ReceiverID_List_reauth_check(uint not_reauth_check = 0)
        {
            if (g_verbose > 0)
            {
                print_log(string.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, ""));
            }
            // Any send failure is mapped to Error_sink_test.
            if (RepeaterAuth_Send_ReceiverID_List("tx", sink, 0) != 0)
                return Error_sink_test;
            // A nonzero not_reauth_check replaces the restart check with a check that HDCP is
            // disabled within 3000 ms.
            if (not_reauth_check != 0)
                return check_hdcp_disable("", sink, 3000);
            // By default the DUT must restart authentication within 2000 ms.
            return sink_irregular_reauth_check();
        }
        ////////////////////////////////////
        public uint sink_1A_01(string excel_file_name, uint otp_num = 0, uint init_call = 1)
        {
            if (g_verbose > 0)
            {
                print_log(string.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, ""));
            }
            // Every sink_1A_* method uses this guard. init_call = 0 skips set-up so another method
            // can chain the item onto an exchange already in progress.
            if (init_call > 0)
            {
                sink_init(excel_file_name, otp_num);
            }
            // Calling with 1 runs sink_STEP_1A_01_2(1, 0). The other items pass 0, which makes
            // this step return 0 and do nothing.
            return sink_STEP_1A_01_1(1);
        }/////////////////////////////////////////////////////////////////////
        public uint sink_1A_02(string excel_file_name, uint otp_num = 0, uint init_call = 1)
        {
            if (g_verbose > 0)
            {
                print_log(string.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, ""));
            }
            if (init_call > 0)
            {
                sink_init(excel_file_name, otp_num);
            }
            uint return_val = 0;
            // Each step returns 0 on success, and the first nonzero code is returned unchanged.
            if ((return_val = sink_STEP_1A_01_1(0)) != 0)
            {
                return return_val;
            }
            if ((return_val = sink_STEP_1A_01_2(0, 0)) != 0)
            {
                return return_val;
            }
            // The certificate is sent here and not by a step, and a failure is mapped to
            // Error_sink_test.
            if (AKE_Send_Cert("tx", sink, 0) != 0)
            {
                return Error_sink_test;
            }
            return sink_STEP_1A_02_1();
        }///////////////////////////
        public uint sink_1A_03(string excel_file_name, uint otp_num = 0, uint init_call = 1, uint sub_call = 1)
        {
            if (g_verbose > 0)
            {
                print_log(string.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, ""));
            }
            if (init_call > 0)
            {
                sink_init(excel_file_name, otp_num);
            }
            uint return_val = 0;
            if ((return_val = sink_STEP_1A_01_1(0)) != 0)
            {
                return return_val;
            }
            if ((return_val = sink_STEP_1A_01_2(0, 0)) != 0)
            {
                return return_val;
            }
            // With sub_call set, an HDMI disconnect and reconnect is forced, and the DUT must
            // start authentication again (Ref-1A-7).
            if (sub_call > 0)
            {
                hdmi_disconnected(sink, 1);
                hdmi_connected(sink, 0, 1, 1);
                if ((return_val = sink_STEP_1A_01_2(0, 0)) != 0)
                {
                    print_result(string.Format("Error: DUT does not restart Authentication and Key Exchange (Ref-1A-7)\r\n"));
                    return return_val;
                }
            }
            return 0;
        }
        public uint sink_1A_04(string excel_file_name, uint otp_num = 0, uint init_call = 1, uint sub_call = 1)
        {
            if (g_verbose > 0)
            {
                print_log(string.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, ""));
            }
            if (init_call > 0)
            {
                sink_init(excel_file_name, otp_num);
            }
            uint return_val = 0;
            if ((return_val = sink_STEP_1A_01_1(0)) != 0)
            {
                return return_val;
            }
            if ((return_val = sink_STEP_1A_01_2(0, 0)) != 0)
            {
                return return_val;
            }
            // Each pass sends the certificate and then waits for the DUT's answer. An AKE_Init
            // counted under g_authe_count restarts the loop. The loop leaves only through break or
            // a return.
            while (true)
            {
                if (AKE_Send_Cert("tx", sink, 0) != 0)
                {
                    return Error_sink_test;
                }
                uint received_msgID = 0;
                // With g_TE_ALLOW_NOT_StoredKm set, either km message ends the loop. Otherwise
                // only AKE_Stored_km is accepted.
                if (g_TE_ALLOW_NOT_StoredKm != 0)
                {
                    ArrayList msg_ID_array = new ArrayList() { msg_indx.AKE_Stored_km, msg_indx.AKE_No_Stored_km, msg_indx.AKE_Init };
                    // g_AKE_Stored_km_receive_time is the wait limit for all three accepted
                    // messages.
                    return_val = rx_msg_header(msg_ID_array, ref received_msgID, sink, g_AKE_Stored_km_receive_time);
                    if (return_val != 0)
                    {
                        return return_val;
                    }
                    if (received_msgID == msg_id[(int)msg_indx.AKE_Stored_km])
                    {
                        if ((return_val = AKE_Stored_km("rx", sink, g_AKE_Stored_km_receive_time)) != 0)
                        {
                            return return_val;
                        }
                    }
                    else if (received_msgID == msg_id[(int)msg_indx.AKE_No_Stored_km])
                    {
                        if ((return_val = AKE_No_Stored_km("rx", sink, g_AKE_Stored_km_receive_time)) != 0)
                        {
                            return return_val;
                        }
                    }
                    else if (received_msgID == msg_id[(int)msg_indx.AKE_Init] && g_WriteAkeInitCount < g_authe_count)
                    {
                        // g_WriteAkeInitCount is reset only in sink_init, so with init_call = 0
                        // restarts from earlier runs count toward the limit. For example, with
                        // g_authe_count = 2 two restarts are handled, and a third AKE_Init fails.
                        g_WriteAkeInitCount++;
                        if ((return_val = AKE_Init("rx", sink, g_AKE_init_receive_time)) != 0)
                        {
                            return return_val;
                        }
                        // After each restart HDCP must show as disabled within 30 ms before the
                        // certificate is sent again.
                        if ((return_val = check_hdcp_disable("", sink, 30)) != 0)
                        {
                            return return_val;
                        }
                        continue;
                    }
                    else
                    {
                        return Error_sink_test;
                    }
                    // Reached after a processed AKE_Stored_km or AKE_No_Stored_km.
                    break;
                }
                else
                {
                    // AKE_No_Stored_km is not in this list, so in this mode only a stored-km
                    // answer or a counted restart is accepted.
                    ArrayList msg_ID_array = new ArrayList() { msg_indx.AKE_Stored_km, msg_indx.AKE_Init };
                    return_val = rx_msg_header(msg_ID_array, ref received_msgID, sink, g_AKE_Stored_km_receive_time);
                    if (return_val != 0)
                    {
                        return return_val;
                    }
                    if (received_msgID == msg_id[(int)msg_indx.AKE_Stored_km])
                    {
                        if ((return_val = AKE_Stored_km("rx", sink, g_AKE_Stored_km_receive_time)) != 0)
                        {
                            return return_val;
                        }
                        break;
                    }
                    else if (received_msgID == msg_id[(int)msg_indx.AKE_Init] && g_WriteAkeInitCount < g_authe_count)
                    {
                        // Same restart path as the branch above, sharing g_WriteAkeInitCount and
                        // its limit.
                        g_WriteAkeInitCount++;
                        if ((return_val = AKE_Init("rx", sink, g_AKE_init_receive_time)) != 0)
                        {
                            return return_val;
                        }
                        if ((return_val = check_hdcp_disable("", sink, 30)) != 0)
                        {
                            return return_val;
                        }
                        continue;
                    }
                    // Any other ID, including an AKE_Init over the limit, fails the item as the
                    // branch above does.
                    return Error_sink_test;
                }
            }
            if (sub_call > 0)
            {
                hdmi_disconnected(sink, 1);
                hdmi_connected(sink, 0, 1, 1);
                if ((return_val = sink_STEP_1A_01_2(0, 0)) != 0)
                {
                    print_result(string.Format("Error: DUT does not restart Authentication and Key Exchange (Ref-1A-7)\r\n"));
                    return return_val;
                }
            }
            return 0;
        }
        ///////////////////////////
        public uint sink_1A_05(string excel_file_name, uint otp_num = 0, uint init_call = 1, uint sub_call = 1)
        {
            if (g_verbose > 0)
            {
                print_log(string.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, ""));
            }
            if (init_call > 0)
            {
                sink_init(excel_file_name, otp_num);
            }
            uint return_val = 0;
            // The flag is set before the steps run, so it applies to steps 1 to 3 and to the
            // LC_Init check below.
            lv_not_send_L_8051 = 1;
            if ((return_val = sink_STEP_1A_01_1(0)) != 0)
            {
                return return_val;
            }
            if ((return_val = sink_STEP_1A_01_2(0, 0)) != 0)
            {
                return return_val;
            }
            if ((return_val = sink_STEP_1A_01_3(0)) != 0)
            {
                return return_val;
            }
            // After step 3, the DUT must send LC_Init within g_LC_Init_receive_time. A failure is
            // mapped to Error_sink_test.
            if (LC_Init("rx", sink, g_LC_Init_receive_time) != 0)
            {
                return Error_sink_test;
            }
            if (sub_call > 0)
            {
                hdmi_disconnected(sink, 1);
                hdmi_connected(sink, 0, 1, 1);
                // The flag is cleared before the restart check, so the restart exchange runs
                // without it.
                lv_not_send_L_8051 = 0;
                if ((return_val = sink_STEP_1A_01_2(0, 0)) != 0)
                {
                    print_result(string.Format("Error: DUT does not restart Authentication and Key Exchange (Ref-1A-7)\r\n"));
                    return return_val;
                }
            }
            return 0;
        }
        //////////////////////////////////
        public uint sink_1A_06(string excel_file_name, uint otp_num = 0, uint init_call = 1, uint sub_call = 1)
        {
            if (g_verbose > 0)
            {
                print_log(string.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, ""));
            }
            if (init_call > 0)
            {
                sink_init(excel_file_name, otp_num);
            }
            uint return_val = 0;
            if ((return_val = sink_STEP_1A_01_1(0)) != 0)
            {
                return return_val;
            }
            if ((return_val = sink_STEP_1A_01_2(0, 0)) != 0)
            {
                return return_val;
            }
            if ((return_val = sink_STEP_1A_01_3(0)) != 0)
            {
                return return_val;
            }
            // Steps 4 and 5 complete the exchange before the optional reconnect check.
            if ((return_val = sink_STEP_1A_01_4(0, 1)) != 0)
            {
                return return_val;
            }
            if ((return_val = sink_STEP_1A_01_5(0, 1)) != 0)
            {
                return return_val;
            }
            if (sub_call > 0)
            {
                hdmi_disconnected(sink, 1);
                hdmi_connected(sink, 0, 1, 1);
                if ((return_val = sink_STEP_1A_01_2(0, 0)) != 0)
                {
                    print_result(string.Format("Error: DUT does not restart Authentication and Key Exchange (Ref-1A-7)\r\n"));
                    return return_val;
                }
            }
            return 0;
        }
        //////////////////////////////////
        public uint sink_1A_07(string excel_file_name, uint otp_num = 0, uint init_call = 1)
        {
            if (g_verbose > 0)
            {
                print_log(string.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, ""));
            }
            if (init_call > 0)
            {
                sink_init(excel_file_name, otp_num);
            }
            uint return_val = 0;
            if ((return_val = sink_STEP_1A_01_1(0)) != 0)
            {
                return return_val;
            }
            if ((return_val = sink_STEP_1A_01_2(0, 0)) != 0)
            {
                return return_val;
            }
            if ((return_val = sink_STEP_1A_01_3(0)) != 0)
            {
                return return_val;
            }
            if ((return_val = sink_STEP_1A_01_4(0, 1)) != 0)
            {
                return return_val;
            }
            if ((return_val = sink_STEP_1A_01_5(0, 1)) != 0)
            {
                return return_val;
            }
            // After a full exchange, the receiver asks for reauthentication and the DUT must
            // answer with AKE_Init.
            if ((return_val = send_REAUTH_REQ()) != 0)
            {
                return return_val;
            }
            // The second argument of 1 is passed here, as in sink_irregular_reauth_check, once a
            // new AKE_Init is expected.
            if ((return_val = sink_STEP_1A_01_2(0, 1)) != 0)
            {
                print_result(string.Format("Error: DUT does not restart Authentication and Key Exchange (Ref-1A-7)\r\n"));
                return return_val;
            }
            return 0;
        }
        //////////////////////////////////
        public uint sink_1A_08(string excel_file_name, uint otp_num = 0, uint init_call = 1)
        {
            if (g_verbose > 0)
            {
                print_log(string.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, ""));
            }
            if (init_call > 0)
            {
                sink_init(excel_file_name, otp_num);
            }
            uint return_val = 0;
            if ((return_val = sink_STEP_1A_01_1(0)) != 0)
            {
                return return_val;
            }
            if ((return_val = sink_STEP_1A_01_2(0, 0)) != 0)
            {
                return return_val;
            }
            // The item-specific step runs straight after steps 1 and 2.
            if ((return_val = sink_STEP_1A_08_1()) != 0)
            {
                return return_val;
            }
            return 0;
        }
        //////////////////////////////////
        public uint sink_1A_09(string excel_file_name, uint otp_num = 0, uint init_call = 1)
        {
            if (g_verbose > 0)
            {
                print_log(string.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, ""));
            }
            if (init_call > 0)
            {
                sink_init(excel_file_name, otp_num);
            }
            uint return_val = 0;
            if ((return_val = sink_STEP_1A_01_1(0)) != 0)
            {
                return return_val;
            }
            if ((return_val = sink_STEP_1A_01_2(0, 0)) != 0)
            {
                return return_val;
            }
            // The item-specific step runs straight after steps 1 and 2.
            if ((return_val = sink_STEP_1A_09_1()) != 0)
            {
                return return_val;
            }
            return 0;
        }
        /////////////////////////////////
        public uint sink_1A_11T1(string excel_file_name, uint otp_num = 0, uint init_call = 1)
        {
            if (g_verbose > 0)
            {
                print_log(string.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, ""));
            }
            if (init_call > 0)
            {
                sink_init(excel_file_name, otp_num);
                // Set only when init_call > 0. When chained with init_call = 0, lv_Invalid_H keeps
                // whatever value it had.
                lv_Invalid_H = 1;
            }
            uint return_val = 0;
            if ((return_val = sink_STEP_1A_01_1(0)) != 0)
            {
                return return_val;
            }
            if ((return_val = sink_STEP_1A_01_2(0, 0)) != 0)
            {
                return return_val;
            }
            if ((return_val = sink_STEP_1A_11T1_1()) != 0)
            {
                return return_val;
            }
            return 0;
        }
        /////////////////////////////////
        public uint sink_1A_11T2(string excel_file_name, uint otp_num = 0, uint init_call = 1)
        {
            if (g_verbose > 0)
            {
                print_log(string.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, ""));
            }
            if (init_call > 0)
            {
                sink_init(excel_file_name, otp_num);
            }
            uint return_val = 0;
            if ((return_val = sink_STEP_1A_01_1(0)) != 0)
            {
                return return_val;
            }
            if ((return_val = sink_STEP_1A_01_2(0, 0)) != 0)
            {
                return return_val;
            }
            if ((return_val = sink_STEP_1A_11T2_2()) != 0)
            {
                return return_val;
            }
            return 0;
        }
        /////////////////////////////////
        public uint sink_1A_11T21(string excel_file_name, uint otp_num = 0, uint init_call = 1)
        {
            if (g_verbose > 0)
            {
                print_log(string.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, ""));
            }
            if (init_call > 0)
            {
                sink_init(excel_file_name, otp_num);
            }
            // Set after the optional init, whatever init_call is. The inner call passes init_call
            // = 0 so sink_init does not run twice.
            lv_send_H = 1;
            uint return_val = 0;
            if ((return_val = sink_1A_11T2(excel_file_name, otp_num, 0)) != 0)
            {
                return return_val;
            }
            return 0;
        }
        /////////////////////////////////
        public uint sink_1A_11T3(string excel_file_name, uint otp_num = 0, uint init_call = 1)
        {
            if (g_verbose > 0)
            {
                print_log(string.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, ""));
            }
            if (init_call > 0)
            {
                sink_init(excel_file_name, otp_num);
            }
            uint return_val = 0;
            if ((return_val = sink_STEP_1A_01_1(0)) != 0)
            {
                return return_val;
            }
            if ((return_val = sink_STEP_1A_01_2(0, 0)) != 0)
            {
                return return_val;
            }
            if ((return_val = sink_STEP_1A_11T3_3()) != 0)
            {
                return return_val;
            }
            return 0;
        }
        /////////////////////////////////
        public uint sink_1A_11T31(string excel_file_name, uint otp_num = 0, uint init_call = 1)
        {
            if (g_verbose > 0)
            {
                print_log(string.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, ""));
            }
            if (init_call > 0)
            {
                sink_init(excel_file_name, otp_num);
                // Unlike sink_1A_11T21, lv_send_H is set only when init_call > 0.
                lv_send_H = 1;
            }
            uint return_val = 0;
            if ((return_val = sink_1A_11T3(excel_file_name, otp_num, 0)) != 0)
            {
                return return_val;
            }
            return 0;
        }
        /////////////////
        public uint sink_1A_12(string excel_file_name, uint otp_num = 0, uint init_call = 1)
        {
            if (g_verbose > 0)
            {
                print_log(string.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, ""));
            }
            if (init_call > 0)
            {
                sink_init(excel_file_name, otp_num);
            }
            uint return_val = 0;
            if ((return_val = sink_STEP_1A_01_1(0)) != 0)
            {
                return return_val;
            }
            if ((return_val = sink_STEP_1A_01_2(0, 0)) != 0)
            {
                return return_val;
            }
            if ((return_val = sink_STEP_1A_12_1()) != 0)
            {
                return return_val;
            }
            return 0;
        }
        /////////////////
        public uint sink_1A_13T1(string excel_file_name, uint otp_num = 0, uint init_call = 1)
        {
            if (g_verbose > 0)
            {
                print_log(string.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, ""));
            }
            if (init_call > 0)
            {
                sink_init(excel_file_name, otp_num);
            }
            // Set whatever init_call is, before steps 1 to 3 run.
            lv_Invalid_L = 1;
            uint return_val = 0;
            if ((return_val = sink_STEP_1A_01_1(0)) != 0)
            {
                return return_val;
            }
            if ((return_val = sink_STEP_1A_01_2(0, 0)) != 0)
            {
                return return_val;
            }
            if ((return_val = sink_STEP_1A_01_3(0)) != 0)
            {
                return return_val;
            }
            if ((return_val = sink_STEP_1A_13T1_1()) != 0)
            {
                return return_val;
            }
            return 0;
        }
        //////////////////
        public uint sink_1A_13T2(string excel_file_name, uint otp_num = 0, uint init_call = 1)
        {
            if (g_verbose > 0)
            {
                print_log(string.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, ""));
            }
            if (init_call > 0)
            {
                sink_init(excel_file_name, otp_num);
            }
            // Set whatever init_call is, so sink_1A_13T21 setting it too has no further effect.
            lv_not_send_L_8051 = 1;
            uint return_val = 0;
            if ((return_val = sink_STEP_1A_01_1(0)) != 0)
            {
                return return_val;
            }
            if ((return_val = sink_STEP_1A_01_2(0, 0)) != 0)
            {
                return return_val;
            }
            if ((return_val = sink_STEP_1A_01_3(0)) != 0)
            {
                return return_val;
            }
            if ((return_val = sink_STEP_1A_13T2_3()) != 0)
            {
                return return_val;
            }
            return 0;
        }
        //////////////////
        public uint sink_1A_13T21(string excel_file_name, uint otp_num = 0, uint init_call = 1)
        {
            if (g_verbose > 0)
            {
                print_log(string.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, ""));
            }
            if (init_call > 0)
            {
                sink_init(excel_file_name, otp_num);
                // These flags are set only when init_call > 0. The inner call then runs with
                // init_call = 0 and keeps them.
                lv_not_send_L_8051 = 1;
                lv_send_L = 1;
            }
            uint return_val = 0;
            if ((return_val = sink_1A_13T2(excel_file_name, otp_num, 0)) != 0)
            {
                return return_val;
            }
            return 0;
        }
        public uint sink_STEP_1A_01_1(int sub_call = 1)
        {
            if (g_verbose > 0)
            {
                print_log(string.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, ""));
            }
            // With sub_call of 0 or less nothing runs and 0 is returned. Only a positive value
            // reaches sink_STEP_1A_01_2(1, 0).
            if (sub_call > 0)
            {
                uint return_val = 0;
                if ((return_val = sink_STEP_1A_01_2(1, 0)) != 0)
                {
                    return return_val;
                }
            }
            return 0;
        }

    }
}
