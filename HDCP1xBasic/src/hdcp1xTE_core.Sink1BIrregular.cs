/*
 * Runs HDCP 1.x repeater test cases and checks the traffic they record from the device under test.
 * In each sink_1B_* case the tester acts as a downstream repeater with an unusual KSV setup: a
 * full list, an empty list, too many devices or too deep a cascade. Each case packs its settings
 * into KsvConfAddr and, where needed, loads 5-byte KSVs into KSV memory. It then calls ActionInit
 * and sink_init and drains the hardware DDC event FIFO through ParseAction until the run
 * completes, stalls or hits a limit. After disconnecting, it passes the shared counters and
 * TE_Status to a timing checker, such as IrregularRepCheckingTiming3B_02, which scans
 * FirstActionList. The repeater_3C_I_* and source_poll_readybit methods drive the source side
 * instead: setup steps, the first part of authentication, and timed polling of the Bcaps READY
 * bit.
 */
using System;
using System.Text;
using System.Threading;
using System.Diagnostics;
using System.Security.Cryptography;

namespace HDCP1xBasic
{
    public partial class hdcp1xTE_core
    {
        /// <summary>
        /// Checks the action list of a finished run against repeater timing rules and returns 0,
        /// Error_sink_test or Warning_sink_test. Each FirstActionList entry holds an action code in
        /// its low 17 bits and a timestamp in the bits above. Timestamp differences are divided by
        /// 50000 and compared with limits that the messages give in milliseconds (100 for 100 ms,
        /// 5000 for 5 s). Three scans share the index i, so each scan starts where the previous one
        /// stopped. ErrorStep and the overflow flags choose which checks run on the final window.
        /// </summary>
        private uint IrregularRepCheckingTiming3B_02(uint ErrorStep, uint dev_cnt = 1, uint max_cascade_exceeded = 0, uint max_devs_exceeded = 0, bool ReauthExceeded = false, uint WriteAnCount = 1, uint badVp = 0, uint HDCPDis_Timeout = 0)
        {
            // i is the shared cursor for all three scans and must not be reset between them.
            int i;

            // EventType is a bit set in which bit n is set once code n has appeared in the current
            // window. It is cleared before the second and third scans.
            UInt32 EventType = 0;
            UInt64 tmpAct = 0;
            UInt64 ReadBcapsTime = 0;
            UInt64 ReadBstatusTime = 0;
            UInt64 ReauthTime = 0;
            UInt64 WriteAnAccessTime = 0;
            UInt64 ReadR0pTime = 0;

            // Callers in this file pass g_WriteAnCount >= g_WriteAnMax as ReauthExceeded. A run
            // that hit the limit fails before any scanning.
            if (ReauthExceeded)
            {
                print_result(string.Format("{0,-4}Error: Reauthentication exceed {1} times!\r\n", "", g_WriteAnMax));
                return Error_sink_test;
            }

            // Fewer attempts than g_authe_count means the run never reached the authentication
            // being examined.
            if (WriteAnCount < g_authe_count)
            {
                print_result(string.Format("{0,-4}Error: Authentication Count is {1}, expect Authe_Count[{2}] times!\r\n", "", WriteAnCount, g_authe_count));
                return Error_sink_test;
            }

            uint WriteAnCount2 = 0;
            // First scan: counts code-5 entries and stops on the g_authe_count-th one, keeping the
            // latest code-3 timestamp on the way. For example, with g_authe_count 2 and codes
            // 3,5,0,3,5, it stops at index 4 holding the time of the code 3 at index 3. If it
            // never reaches the count, i ends at Count.
            for (i = 0; i < FirstActionList.Count; i++)
            {
                tmpAct = Convert.ToUInt64(FirstActionList[i]) & 0x1ffff;
                if (tmpAct == 5)
                {
                    WriteAnCount2++;
                    if (WriteAnCount2 >= g_authe_count)
                        break;
                }
                else if (tmpAct == 3)
                {
                    WriteAnAccessTime = Convert.ToUInt64(FirstActionList[i]) >> 17;
                }
            }

            EventType = 0;
            // Steps back one entry, so the second scan starts just before the stopping point, or
            // on the last entry when no break happened.
            i--;
            // Second scan: gathers codes until a code-0 entry appears after a code 6. i is left on
            // that code-0 entry, and the third scan starts there.
            for (; i < FirstActionList.Count; i++)
            {
                tmpAct = Convert.ToUInt64(FirstActionList[i]) & 0x1ffff;
                // Codes 0 to 31 each set their own bit in EventType.
                EventType |= 1u << (int)tmpAct;

                if (tmpAct == 0)
                {
                    // A code 0 seen before any code 6 is only recorded as a bit. It does not end
                    // the scan.
                    if ((EventType & (1 << 6)) != 0)
                    {
                        ReadBcapsTime = Convert.ToUInt64(FirstActionList[i]) >> 17;
                        break;
                    }
                }
                else if (tmpAct == 3)
                {
                    WriteAnAccessTime = Convert.ToUInt64(FirstActionList[i]) >> 17;
                }
                else if (tmpAct == 6)
                {
                    // The R0' read time must come at least 100 ms after the latest code-3 time. A
                    // gap of 4,000,000 ticks gives 80 and fails; 5,000,000 gives 100 and passes.
                    ReadR0pTime = Convert.ToUInt64(FirstActionList[i]) >> 17;
                    // WriteAksvTime is a class field, not set in this method. A zero value fails
                    // with the message about reading before the Aksv write.
                    if (WriteAksvTime != 0)
                    {
                        if (((ReadR0pTime - WriteAnAccessTime) / 50000) < 100)
                        {
                            print_result(string.Format("{0,-4}Error[T103]:DUT's reading R0' is not later than 100ms after writing Aksv!\r\n", ""));
                            return Error_sink_test;
                        }
                    }
                    else
                    {
                        print_result(string.Format("{0,-4}Error[T103]:DUT Read R0' before writing Aksv!!\r\n", ""));
                        return Error_sink_test;
                    }
                }
                else if (ReadBstatusTime == 0 && tmpAct == 1) //ReadBstatus
                {
                    ReadBstatusTime = Convert.ToUInt64(FirstActionList[i]) >> 17;
                }
            }
            // Checked in order: no R0' read, then no Bcaps read after it, then too long a gap. A
            // gap of 250,000,000 ticks gives 5000 and fails.
            if (ReadR0pTime == 0)
            {
                print_result(string.Format("{0,-4}Error: DUT does not read R0'!\r\n", ""));
                return Error_sink_test;
            }
            else if (ReadBcapsTime == 0)
            {
                print_result(string.Format("{0,-4}Error[T202]:DUT does not read Bcaps after reading R0'!\r\n", ""));
                return Error_sink_test;
            }
            else if (((ReadBcapsTime - ReadR0pTime) / 50000) >= 5000)//Spec3.0 T202 T5 5000 5100
            {
                print_result(string.Format("{0,-4}Error[T202]:DUT does not read Bcaps within 5 seconds after reading R0'!\r\n", ""));
                return Error_sink_test;
            }

            // Third scan: runs from the Bcaps entry that ended the second scan up to and including
            // the next code-3 entry. EventType restarts, so every check below sees only this
            // window.
            EventType = 0;
            while (i < FirstActionList.Count)
            {
                tmpAct = Convert.ToUInt64(FirstActionList[i]) & 0x1ffff;
                EventType |= 1u << (int)tmpAct;
                if (tmpAct == 0) //ReadBcapsTime
                {
                    // The window starts on a code-0 entry, so ReauthTime is always set and ends as
                    // the time of the last Bcaps read before the next code 3.
                    if (ReadBcapsTime != 0)
                        ReauthTime = Convert.ToUInt64(FirstActionList[i]) >> 17;
                }
                else if (tmpAct == 1) //ReadBstatus
                {
                    // Fills ReadBstatusTime only if the second scan found no Bstatus read.
                    if (ReadBstatusTime == 0 && tmpAct == 1) //ReadBstatus
                        ReadBstatusTime = Convert.ToUInt64(FirstActionList[i]) >> 17;
                }
                else if (tmpAct == 3) //WriteAn
                {
                    // In the ReadBstatusDetected step, the value 2 is bit 1 (Bstatus). A Bstatus
                    // read must appear in the window before the code 3.
                    if (ErrorStep == ReadBstatusDetected_Bit)
                    {
                        if ((EventType & 2) == 0)
                        {
                            print_result(string.Format("{0,-4}Error:DUT does not read Bstatus!\r\n", ""));
                            return Error_sink_test;
                        }
                    }

                    // Stops at the first code 3, so events from later attempts stay out of the
                    // window.
                    break;
                }
                i++;
            }

            // In the ReadBcaps step, the last Bcaps read before the next code 3 must come at least
            // 5000 ms after the R0' read. A gap of 300,000,000 ticks gives 6000 and passes.
            if (ErrorStep == ReadBcapsDetected_Bit)
            {
                if ((ReauthTime - ReadR0pTime) / 50000 < 5000) //Spec3.0 T202 T5 5000 5100
                {
                    print_result(string.Format("{0,-4}Error[T202]:DUT does not poll Bcaps within 5 seconds!\r\n", ""));
                    return Error_sink_test;
                }

                // Fails when code 11 occurs in the window and code 12 does not. The messages tie
                // this pair to encrypted video being sent and then not disabled.
                if ((EventType & (1 << 12)) == 0 && (EventType & (1 << 11)) != 0)
                {
                    print_result(string.Format("{0,-4}Error: DUT did not disable encrypted video after reading BCAPS with READY bit is zero!\r\n", ""));
                    return Error_sink_test;
                }
            }

            // Either overflow flag from the caller applies the same code-11/code-12 rule, whatever
            // the ErrorStep.
            if (max_cascade_exceeded != 0 || max_devs_exceeded != 0)
            {
                if ((EventType & (1 << 12)) == 0 && (EventType & (1 << 11)) != 0)
                {
                    print_result(string.Format("{0,-4}Error: DUT send encrypted video after read Bstatus (MAX_DEVICE_EXCEEDED or MAX_CASCADE_EXCEEDED bit is set)\r\n", ""));
                    return Error_sink_test;
                }
            }

            // With devices present, the window must hold a KSV list read (13), a Bstatus read (1)
            // and a completed V' read (18). Only the first missing one is reported, and the
            // encryption rule runs last.
            if (ErrorStep == ReadVpH4Detected_Bit && dev_cnt != 0)
            {
                if ((EventType & (1 << 13)) == 0)
                {
                    print_result(string.Format("{0,-4}Error[T203]:DUT does not read KSV list!\r\n", ""));
                    return Error_sink_test;
                }
                else if ((EventType & (1 << 1)) == 0)
                {
                    print_result(string.Format("{0,-4}Error:DUT does not read Bstatus!\r\n", ""));
                    return Error_sink_test;
                }
                else if ((EventType & (1 << 18)) == 0)
                {
                    print_result(string.Format("{0,-4}Error[T204]:DUT does not complete reading V'!\r\n", ""));
                    return Error_sink_test;
                }
                else if ((EventType & (1 << 12)) == 0 && (EventType & (1 << 11)) != 0)
                {
                    print_result(string.Format("{0,-4}Error: DUT did not disable encrypted video after reading invalid V'!\r\n", ""));
                    return Error_sink_test;
                }
            }
            else if (ErrorStep == ReadPartVpDetected_Bit && dev_cnt == 0)
            {
                if ((EventType & (1 << 13)) == (1 << 13))
                {
                    print_result(string.Format("{0,-4}Error[T203]:DUT read KSV list!\r\n", ""));
                    return Error_sink_test;
                }
                else if ((EventType & (1 << 1)) == 0)
                {
                    print_result(string.Format("{0,-4}Error:DUT does not read Bstatus!\r\n", ""));
                    return Error_sink_test;
                }
                else if ((EventType & (1 << 12)) == 0 && (EventType & (1 << 11)) != 0)
                {
                    print_result(string.Format("{0,-4}Error: DUT did not disable encrypted video after reading invalid V'!\r\n", ""));
                    return Error_sink_test;
                }
            }

            //reauthenticate
            if ((EventType & (1 << 3)) == 0)
            {
                print_result(string.Format("{0,-4}Warning:DUT does not reauthenticate!\r\n", ""));
                if (g_WarningAsError) return Warning_sink_test;
            }

            return 0;
        }
        /// <summary>
        /// Runs a repeater case with reg_fifo_rdy at 0 and a full KSV list, then checks it with the
        /// ReadBcapsDetected step. That step requires the DUT to keep reading Bcaps for at least 5
        /// s after R0'. A nonzero b3BTest gives the inter-board variant with one device fewer. A
        /// nonzero b3B_02 as well sends the result to IrregularRepCheckingTiming3B_02. An
        /// encryption error found after the run is returned before any timing check.
        /// </summary>
        private uint sink_1B_03(UInt32 b3BTest = 0, UInt32 b3B_02 = 0)
        {
            UInt32 i;
            UInt32 ReadAddr;
            UInt32 ReadData;

            reg_casc_exceed = 0;
            reg_dev_exceed = 0;

            // For example, g_max_ksv 10 gives 9 devices at depth 6 with b3BTest, or 10 devices at
            // depth 7 without it. g_max_ksv 4 gives depths 3 and 4.
            if (b3BTest != 0)
            {
                reg_dev_cnt = g_max_ksv - 1;
                reg_depth = (reg_dev_cnt > 6) ? 6 : reg_dev_cnt;
            }
            else
            {
                reg_dev_cnt = g_max_ksv;
                reg_depth = (reg_dev_cnt > 7) ? 7 : reg_dev_cnt;
            }
            reg_repeater = 1;
            reg_fifo_rdy = 0;
            // Field layout: cascade-exceeded at bit 27, depth from bit 24, device-exceeded at bit
            // 23, device count from bit 16, repeater at bit 6, reg_fifo_rdy at bit 5. Four devices
            // at depth 4 pack to 0x04040040.
            FXintf.wregWrite(KsvConfAddr, (reg_casc_exceed << 27) | (reg_depth << 24) | (reg_dev_exceed << 23) | (reg_dev_cnt << 16) | (reg_repeater << 6) | (reg_fifo_rdy << 5));
            // Each device takes 5 bytes, so 3 devices write addresses 0 to 14 from
            // g_ReceiverID_List[0..14]. Each byte is sent first with bit 31 clear and then with it
            // set, keeping the same address (bits 16 up) and data.
            for (i = 0; i < (reg_dev_cnt * 5); i++)
            {
                reg_blk_mem_ksv_addr = i;
                reg_blk_mem_ksv_din = g_ReceiverID_List[i];
                reg_blk_mem_ksv_we = 0;
                FXintf.wregWrite(KsvMemRegAddr, (reg_blk_mem_ksv_we << 31) | (reg_blk_mem_ksv_addr << 16) | reg_blk_mem_ksv_din);
                reg_blk_mem_ksv_we = 1;
                FXintf.wregWrite(KsvMemRegAddr, (reg_blk_mem_ksv_we << 31) | (reg_blk_mem_ksv_addr << 16) | reg_blk_mem_ksv_din);
            }

            UInt32 RepeatCountDown = 0;

            UInt32 lastError = 0;
            UInt32 rxCtrlReg = FXintf.wregRead(RxCtrlRegAddr);
            ActionInit();
            sink_init(1, 0, 0, 0, 0);
            // g_WarningAsError is a field and stays true after this method. With it set, a missing
            // reauthentication makes IrregularRepCheckingTiming3B_02 return Warning_sink_test.
            g_WarningAsError = true;
            if (b3BTest != 0)
            {
                // In the inter-board variant, 0 is written to the listed status bits before
                // set_side_rx_ready signals the other side.
                sink_WregWriteBit(ext_source_inter_board_addr, sink_init_done | source_test_done | repeater_ready_bit | second_auth_done | source_require_hpd, 0, 3);
                set_side_rx_ready();
            }

            uint CheckTimeOut = g_time_out; //ms
            UInt32 last_trg = 0;
            UInt32 last_trg_timer = 0;

            Main_StopWatch = Stopwatch.StartNew();
            // Keeps polling until the Rip detection bit is set, RipCount reaches RipCheckCount and
            // g_WriteAnCount exceeds g_authe_count. The checks inside can end it earlier.
            while (((TE_Status & ReadRipDetected_Bit) == 0) || (RipCount < RipCheckCount) || g_WriteAnCount < (g_authe_count + 1))
            {
                // Reaching g_WriteAnMax ends the run. This is the condition later passed on as
                // ReauthExceeded.
                if (g_WriteAnCount >= g_WriteAnMax)
                    break;

                VideoStatus = check_status(true);
                // Any bit in the low nibble of the video status ends the run, and the status is
                // printed.
                if ((VideoStatus & 0xf) != 0)
                {
                    print_result(string.Format("VideoStatus:0x{0:x4}\r\n", VideoStatus));
                    break;
                }

                rxCtrlReg = FXintf.wregRead(RxCtrlRegAddr);
                // When the event FIFO is not empty, the read bit is written first. Then the high
                // and low output words are fetched, and both go to ParseAction.
                if ((rxCtrlReg & reg_ddc_event_fifo_empty_bit) == 0)
                {
                    FXintf.wregWrite(RxCtrlRegAddr, (rxCtrlReg | reg_ddc_event_fifo_rd_bit));
                    ReadData = FXintf.wregRead(FifoDataOutHighAddr);
                    ReadAddr = FXintf.wregRead(FifoDataOutLowAddr);
                    ParseAction(ReadData, ReadAddr, 1, 1, 0, false);
                    // The top byte of the high word is the event code. With g_authe_count 2, the
                    // third 0x14 event ends the run.
                    if (((ReadData >> 24) & 0x0ff) == 0x14)
                    {
                        RepeatCountDown++;
                        if (RepeatCountDown > g_authe_count)
                            break;
                    }
                }
                // Progress means TE_Status changed, or RipCount rose while still below
                // RipCheckCount. Either one restarts the stopwatch, so the timeout measures idle
                // time, not total time.
                if (last_trg != TE_Status || (last_trg_timer != RipCount && RipCount < RipCheckCount))
                {
                    last_trg_timer = RipCount;
                    last_trg = TE_Status;
                    Main_StopWatch.Restart();
                }
                else
                {
                    // For example, with g_time_out 5000, five seconds without progress ends the
                    // run.
                    if (Main_StopWatch.ElapsedMilliseconds >= CheckTimeOut)
                    {
                        print_result(string.Format("{0,-4}Time out, Authentication Times[{1}]!\r\n", "", g_WriteAnCount));
                        break;
                    }
                }
            }

            // Disconnects on every exit path before the recorded actions are dumped and checked.
            hdmi_disconnected(sink, 0);
            DumpAction(0x14, 0x14, 3, g_authe_count + 1);
            // Fails when the latest encryption-enable time is later than the latest
            // encryption-disable time.
            lastError = (DutEncEnTime > DutEncDisTime) ? Error_sink_test : 0;

            if (lastError != 0)
                g_delay_log = string.Format("{0,-4}Error: DUT video encryption is not disabled (Refer to 'Ref-1B-4')\r\n", "");
            // The other side is told the run is done before results are printed, whatever the
            // outcome.
            if (b3BTest != 0)
            {
                set_side_rx_done();
            }

            // g_delay_log is printed even when empty and then cleared, so the next case starts
            // with an empty log.
            print_result(g_delay_log);
            g_delay_log = "";

            if (lastError != 0)
                return lastError;

            // IrregularRepCheckingTiming3B_02 is used only when both b3BTest and b3B_02 are
            // nonzero. Every other combination uses IrregularRepCheckingTiming.
            if (b3BTest != 0 && b3B_02 != 0)
                lastError = IrregularRepCheckingTiming3B_02(ReadBcapsDetected_Bit, 0, 0, 0, (g_WriteAnCount >= g_WriteAnMax), g_WriteAnCount, 0, 0);
            else
                lastError = IrregularRepCheckingTiming(ReadBcapsDetected_Bit, 0, 0, 0, (g_WriteAnCount >= g_WriteAnMax), g_WriteAnCount, 0, 0);
            return lastError;
        }
        /// <summary>
        /// Runs a repeater case with dev_cnt devices at the given depth. While polling, it checks
        /// that the DUT disables HDCP after certain events. With devices present, the check uses
        /// the ReadVpH4Detected step, where the KSV list and V' must be read. With zero devices, a
        /// Bstatus read is required first, then the ReadPartVpDetected step forbids reading the KSV
        /// list.
        /// </summary>
        private uint sink_1B_04(uint dev_cnt, uint depth, UInt32 b3BTest = 0)
        {
            UInt32 i;
            UInt32 ReadAddr;
            UInt32 ReadData;

            reg_casc_exceed = 0;
            reg_dev_exceed = 0;
            reg_depth = depth;
            reg_dev_cnt = dev_cnt;
            reg_repeater = 1;
            reg_fifo_rdy = 0;
            FXintf.wregWrite(KsvConfAddr, (reg_casc_exceed << 27) | (reg_depth << 24) | (reg_dev_exceed << 23) | (reg_dev_cnt << 16) | (reg_repeater << 6) | (reg_fifo_rdy << 5));
            // With dev_cnt 0 this loop writes nothing, so KSV memory keeps whatever a previous
            // case loaded.
            for (i = 0; i < (reg_dev_cnt * 5); i++)
            {
                reg_blk_mem_ksv_addr = i;
                reg_blk_mem_ksv_din = g_ReceiverID_List[i];
                reg_blk_mem_ksv_we = 0;
                FXintf.wregWrite(KsvMemRegAddr, (reg_blk_mem_ksv_we << 31) | (reg_blk_mem_ksv_addr << 16) | reg_blk_mem_ksv_din);
                reg_blk_mem_ksv_we = 1;
                FXintf.wregWrite(KsvMemRegAddr, (reg_blk_mem_ksv_we << 31) | (reg_blk_mem_ksv_addr << 16) | reg_blk_mem_ksv_din);
            }

            UInt32 RepeatCountDown = 0;

            UInt32 lastError = 0;
            UInt32 rxCtrlReg = FXintf.wregRead(RxCtrlRegAddr);
            ActionInit();
            sink_init(1, 0, 0, 0, 0);
            g_WarningAsError = true;
            if (b3BTest != 0)
            {
                sink_WregWriteBit(ext_source_inter_board_addr, sink_init_done | source_test_done | repeater_ready_bit | second_auth_done | source_require_hpd, 0, 3);
                set_side_rx_ready();
            }

            uint CheckTimeOut = g_time_out; //ms
            UInt32 last_trg = 0;
            UInt32 last_trg_timer = 0;

            Main_StopWatch = Stopwatch.StartNew();
            while (((TE_Status & ReadRipDetected_Bit) == 0) || (RipCount < RipCheckCount) || g_WriteAnCount < (g_authe_count + 1))
            {
                if (g_WriteAnCount >= g_WriteAnMax)
                    break;

                VideoStatus = check_status(true);
                if ((VideoStatus & 0xf) != 0)
                {
                    print_result(string.Format("VideoStatus:0x{0:x4}\r\n", VideoStatus));
                    break;
                }

                rxCtrlReg = FXintf.wregRead(RxCtrlRegAddr);
                if ((rxCtrlReg & reg_ddc_event_fifo_empty_bit) == 0)
                {
                    FXintf.wregWrite(RxCtrlRegAddr, (rxCtrlReg | reg_ddc_event_fifo_rd_bit));
                    ReadData = FXintf.wregRead(FifoDataOutHighAddr);
                    ReadAddr = FXintf.wregRead(FifoDataOutLowAddr);
                    ParseAction(ReadData, ReadAddr, 1, 0, 1, false);
                    // Unlike sink_1B_03, the disconnect happens here inside the loop when the 0x14
                    // limit is passed. A run that ends any other way stays connected.
                    if (((ReadData >> 24) & 0x0ff) == 0x14)
                    {
                        RepeatCountDown++;
                        if (RepeatCountDown > g_authe_count)
                        {
                            hdmi_disconnected(sink, 0);
                            break;
                        }
                    }
                    else if (((ReadData >> 24) & 0x0ff) == 0x33) //auth_done
                    {
                        lastError = check_hdcp_disable("", sink, 3000, 1);
                    }
                    else if (((ReadData >> 24) & 0x0ff) == 0x42 && dev_cnt == 0 && (TE_Status & ReadR0pDetected_Bit) != 0) //reauth_req
                    {
                        lastError = check_hdcp_disable("", sink, 3000, 1);
                        if (lastError != 0)
                            g_delay_log = string.Format("{0,-4}Error: DUT video encryption is not disabled\r\n", "");
                    }
                }
                if (last_trg != TE_Status || (last_trg_timer != RipCount && RipCount < RipCheckCount))
                {
                    last_trg_timer = RipCount;
                    last_trg = TE_Status;
                    Main_StopWatch.Restart();
                }
                else
                {
                    if (Main_StopWatch.ElapsedMilliseconds >= CheckTimeOut)
                    {
                        print_result(string.Format("{0,-4}Time out, Authentication Times[{1}]!\r\n", "", g_WriteAnCount));
                        break;
                    }
                }
            }

            // The range given to DumpAction starts at 0x12 when devices are present and at 0x01
            // when there are none.
            if (dev_cnt != 0)
            {
                DumpAction(0x12, 0x14, 0x14, 1);
            }
            else
            {
                DumpAction(0x01, 0x14, 0x14, 1);
            }
            if (b3BTest != 0)
            {
                set_side_rx_done();
            }
            print_result(g_delay_log);
            g_delay_log = "";

            // An HDCP-disable failure from the loop is returned before any timing check.
            if (lastError != 0)
                return lastError;

            if (dev_cnt != 0)
            {
                lastError = IrregularRepCheckingTiming(ReadVpH4Detected_Bit, dev_cnt, 0, 0, (g_WriteAnCount >= g_WriteAnMax), g_WriteAnCount, 1, 10000);
            }
            else
            {
                // With zero devices, a missing Bstatus read fails here, before the timing checker
                // runs.
                if ((TE_Status & ReadBstatusDetected_Bit) == 0)
                {
                    print_result(string.Format("{0,-4}Error:DUT does not read Bstatus!\r\n", ""));
                    return Error_sink_test;
                }
                lastError = IrregularRepCheckingTiming(ReadPartVpDetected_Bit, dev_cnt, 0, 0, (g_WriteAnCount >= g_WriteAnMax), g_WriteAnCount, 1, 10000);
            }
            return lastError;
        }
        /// <summary>
        /// Full list with depth capped at 7. g_max_ksv 9 gives (9, 7) and g_max_ksv 5 gives (5, 5).
        /// </summary>
        private uint sink_1B_04a()
        {
            return sink_1B_04(g_max_ksv, (g_max_ksv >= 7) ? 7 : g_max_ksv);
        }
        /// <summary>
        /// Zero devices at depth 0 exercises the empty-list path of sink_1B_04.
        /// </summary>
        private uint sink_1B_04b()
        {
            return sink_1B_04(0, 0);
        }
        /// <summary>
        /// Runs the max-devices-exceeded test. The device-exceeded flag is passed to the timing
        /// check as 1. No KSV bytes are loaded.
        /// </summary>
        private uint sink_1B_05(UInt32 b3BTest = 0)
        {
            UInt32 ReadAddr;
            UInt32 ReadData;

            // Set up like sink_1B_03, but with bit 23 set. Without b3BTest and with g_max_ksv 10,
            // the word is 0x078A0040.
            reg_casc_exceed = 0;
            reg_dev_exceed = 1;
            if (b3BTest != 0)
            {
                reg_dev_cnt = g_max_ksv - 1;
                reg_depth = (reg_dev_cnt > 6) ? 6 : reg_dev_cnt;
            }
            else
            {
                reg_dev_cnt = g_max_ksv;
                reg_depth = (reg_dev_cnt > 7) ? 7 : reg_dev_cnt;
            }

            reg_repeater = 1;
            reg_fifo_rdy = 0;
            FXintf.wregWrite(KsvConfAddr, (reg_casc_exceed << 27) | (reg_depth << 24) | (reg_dev_exceed << 23) | (reg_dev_cnt << 16) | (reg_repeater << 6) | (reg_fifo_rdy << 5));

            UInt32 RepeatCountDown = 0;

            UInt32 lastError = 0;
            UInt32 rxCtrlReg = FXintf.wregRead(RxCtrlRegAddr);
            // g_WarningAsError is not set here, so it keeps whatever value an earlier case left.
            ActionInit();
            sink_init(1, 0, 0, 0, 0);
            if (b3BTest != 0)
            {
                sink_WregWriteBit(ext_source_inter_board_addr, sink_init_done | source_test_done | repeater_ready_bit | second_auth_done | source_require_hpd, 0, 3);
                set_side_rx_ready();
            }

            uint CheckTimeOut = g_time_out; //ms
            UInt32 last_trg = 0;
            UInt32 last_trg_timer = 0;

            Main_StopWatch = Stopwatch.StartNew();
            while (((TE_Status & ReadRipDetected_Bit) == 0) || (RipCount < RipCheckCount) || g_WriteAnCount < (g_authe_count + 1))
            {
                if (g_WriteAnCount >= g_WriteAnMax)
                    break;

                VideoStatus = check_status(true);
                if ((VideoStatus & 0xf) != 0)
                {
                    print_result(string.Format("VideoStatus:0x{0:x4}\r\n", VideoStatus));
                    break;
                }
                rxCtrlReg = FXintf.wregRead(RxCtrlRegAddr);
                if ((rxCtrlReg & reg_ddc_event_fifo_empty_bit) == 0)
                {
                    FXintf.wregWrite(RxCtrlRegAddr, (rxCtrlReg | reg_ddc_event_fifo_rd_bit));
                    ReadData = FXintf.wregRead(FifoDataOutHighAddr);
                    ReadAddr = FXintf.wregRead(FifoDataOutLowAddr);
                    ParseAction(ReadData, ReadAddr, 1, 0, 0, false);
                    if (((ReadData >> 24) & 0x0ff) == 0x14)
                    {
                        RepeatCountDown++;
                        if (RepeatCountDown > g_authe_count)
                        {
                            hdmi_disconnected(sink, 0);
                            break;
                        }
                    }
                    else if (((ReadData >> 24) & 0x0ff) == 0x42)
                    {
                        lastError = check_hdcp_disable("", sink, 3000, 1);
                        if (lastError != 0)
                            g_delay_log = string.Format("{0,-4}Error: DUT video encryption is not disabled\r\n", "");
                    }
                }
                if (last_trg != TE_Status || (last_trg_timer != RipCount && RipCount < RipCheckCount))
                {
                    last_trg_timer = RipCount;
                    last_trg = TE_Status;
                    Main_StopWatch.Restart();
                }
                else
                {
                    if (Main_StopWatch.ElapsedMilliseconds >= CheckTimeOut)
                    {
                        print_result(string.Format("{0,-4}Time out, Authentication Times[{1}]!\r\n", "", g_WriteAnCount));
                        break;
                    }
                }
            }
            DumpAction(1, 0x14, 0x14, 1);
            if (b3BTest != 0)
            {
                set_side_rx_done();
            }
            print_result(g_delay_log);
            g_delay_log = "";

            if (lastError != 0)
                return lastError;

            // reg_dev_cnt is the count set above, so both b3BTest variants pass their own device
            // count.
            lastError = IrregularRepCheckingTiming(ReadBstatusDetected_Bit, reg_dev_cnt, 0, 1, (g_WriteAnCount >= g_WriteAnMax), g_WriteAnCount, 0, 5000);
            return lastError;
        }
        /// <summary>
        /// Runs the max-cascade-exceeded test with one device at depth 1. The cascade flag is
        /// passed to the timing check.
        /// </summary>
        private uint sink_1B_06(UInt32 b3BTest = 0)
        {
            UInt32 i;
            UInt32 ReadAddr;
            UInt32 ReadData;

            // One device at depth 1 with the cascade flag packs to 0x09010040.
            reg_casc_exceed = 1;
            reg_depth = 1;
            reg_dev_exceed = 0;
            reg_dev_cnt = 1;
            reg_repeater = 1;
            reg_fifo_rdy = 0;
            FXintf.wregWrite(KsvConfAddr, (reg_casc_exceed << 27) | (reg_depth << 24) | (reg_dev_exceed << 23) | (reg_dev_cnt << 16) | (reg_repeater << 6) | (reg_fifo_rdy << 5));
            // Loads the 5 bytes of the first entry, g_ReceiverID_List[0..4].
            for (i = 0; i < (reg_dev_cnt * 5); i++)
            {
                reg_blk_mem_ksv_addr = i;
                reg_blk_mem_ksv_din = g_ReceiverID_List[i];
                reg_blk_mem_ksv_we = 0;
                FXintf.wregWrite(KsvMemRegAddr, (reg_blk_mem_ksv_we << 31) | (reg_blk_mem_ksv_addr << 16) | reg_blk_mem_ksv_din);
                reg_blk_mem_ksv_we = 1;
                FXintf.wregWrite(KsvMemRegAddr, (reg_blk_mem_ksv_we << 31) | (reg_blk_mem_ksv_addr << 16) | reg_blk_mem_ksv_din);
            }

            UInt32 RepeatCountDown = 0;

            UInt32 lastError = 0;
            UInt32 rxCtrlReg = FXintf.wregRead(RxCtrlRegAddr);
            ActionInit();
            sink_init(1, 0, 0, 0, 0);
            if (b3BTest != 0)
            {
                sink_WregWriteBit(ext_source_inter_board_addr, sink_init_done | source_test_done | repeater_ready_bit | second_auth_done | source_require_hpd, 0, 3);
                set_side_rx_ready();
            }

            uint CheckTimeOut = g_time_out; //ms
            UInt32 last_trg = 0;
            UInt32 last_trg_timer = 0;

            Main_StopWatch = Stopwatch.StartNew();
            while (((TE_Status & ReadRipDetected_Bit) == 0) || (RipCount < RipCheckCount) || g_WriteAnCount < (g_authe_count + 1))
            {
                if (g_WriteAnCount >= g_WriteAnMax)
                    break;

                VideoStatus = check_status(true);
                if ((VideoStatus & 0xf) != 0)
                {
                    print_result(string.Format("VideoStatus:0x{0:x4}\r\n", VideoStatus));
                    break;
                }
                rxCtrlReg = FXintf.wregRead(RxCtrlRegAddr);
                if ((rxCtrlReg & reg_ddc_event_fifo_empty_bit) == 0)
                {
                    FXintf.wregWrite(RxCtrlRegAddr, (rxCtrlReg | reg_ddc_event_fifo_rd_bit));
                    ReadData = FXintf.wregRead(FifoDataOutHighAddr);
                    ReadAddr = FXintf.wregRead(FifoDataOutLowAddr);
                    ParseAction(ReadData, ReadAddr, 1, 0, 0, false);
                    if (((ReadData >> 24) & 0x0ff) == 0x14)
                    {
                        RepeatCountDown++;
                        if (RepeatCountDown > g_authe_count)
                        {
                            hdmi_disconnected(sink, 0);
                            break;
                        }
                    }
                    else if (((ReadData >> 24) & 0x0ff) == 0x42)
                    {
                        lastError = check_hdcp_disable("", sink, 3000, 1);
                        if (lastError != 0)
                            g_delay_log = string.Format("{0,-4}Error: DUT video encryption is not disabled\r\n", "");
                    }
                }
                if (last_trg != TE_Status || (last_trg_timer != RipCount && RipCount < RipCheckCount))
                {
                    last_trg_timer = RipCount;
                    last_trg = TE_Status;
                    Main_StopWatch.Restart();
                }
                else
                {
                    if (Main_StopWatch.ElapsedMilliseconds >= CheckTimeOut)
                    {
                        print_result(string.Format("{0,-4}Time out, Authentication Times[{1}]!\r\n", "", g_WriteAnCount));
                        break;
                    }
                }
            }

            DumpAction(1, 0x14, 0x14, 1);
            if (b3BTest != 0)
            {
                set_side_rx_done();
            }
            print_result(g_delay_log);
            g_delay_log = "";

            if (lastError != 0)
                return lastError;

            // Only the cascade flag is 1, so the overflow rule in the timing check still applies.
            lastError = IrregularRepCheckingTiming(ReadBstatusDetected_Bit, reg_dev_cnt, 1, 0, (g_WriteAnCount >= g_WriteAnMax), g_WriteAnCount, 0, 5000);
            return lastError;
        }
        /// <summary>
        /// Prepares the source side before authentication. It aborts any DDC transfer, clears the
        /// DDC FIFO, then runs source_sp01, 02, 03, 04 and 06 in that order. The first step that
        /// fails ends the run with Error_source_test, and that step's own return code is dropped.
        /// </summary>
        private uint repeater_3C_I_BeforeAuth(uint bHDMIMode = 1)
        {
            uint Ret;
            FXintf.ddc_abort();
            FXintf.clear_ddc_fifo();

            print_log(string.Format("Before starting authentication\r\n"));
            FXintf.wregWrite(0x080E, 0x80);
            if ((Ret = source_sp01()) != 0)
                return Error_source_test;

            if ((Ret = source_sp02()) != 0)
                return Error_source_test;

            if ((Ret = source_sp03(bHDMIMode)) != 0)
                return Error_source_test;

            if ((Ret = source_sp04()) != 0)
                return Error_source_test;

            if ((Ret = source_sp06(bHDMIMode)) != 0)
                return Error_source_test;

            return 0;
        }
        /// <summary>
        /// Runs the first part of authentication from the source side. It reads Bcaps, optionally
        /// writes Ainfo, and repeats the Bksv/An/Aksv exchange nRepeatAn times. It then starts the
        /// key engine, compares R0, computes M0 and enables encryption. Any failing step's own code
        /// is returned at once, and encryption stays off.
        /// </summary>
        private uint repeater_3C_I_FirstAuth(uint Sink11Features_Support = 0, uint bShortRead = 0, uint b128FrameRead = 1, uint bWriteAinfo = 0, uint bRepeater = 0, uint nRepeatAn = 0, bool bRepeater_time_record = false)
        {
            uint Ret;
            UInt64 Bksv = 0;
            print_log("\r\nFirst Part of Authentication\r\n");
            byte BCaps = 0;
            if ((Ret = source_ReadBCaps(ref BCaps, 1, Sink11Features_Support, 3, 0, 0, 0)) != 0)
                return Ret;

            if (bWriteAinfo != 0)
            {
                byte AInfo = 0x02;
                if ((Ret = source_WriteAinfo(AInfo, 3)) != 0)
                    return Ret;
            }

            // With nRepeatAn 0 the loop is skipped. Bksv stays 0 and An keeps whatever value it
            // already held.
            while (nRepeatAn != 0)
            {
                if ((Ret = source_ReadBksv(ref Bksv, 3, 0)) != 0)
                    return Ret;

                // When g_rand_gen is 0, TxAn is used as it stands, so An repeats across attempts.
                if (g_rand_gen != 0)
                {
                    using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
                        rng.GetBytes(TxAn);
                }

                // TxAn[0] is the lowest byte. Bytes 01 02 03 04 05 06 07 08 give An
                // 0x0807060504030201.
                An = (UInt64)TxAn[7] << 56 | (UInt64)TxAn[6] << 48 | (UInt64)TxAn[5] << 40 | (UInt64)TxAn[4] << 32 | (UInt64)TxAn[3] << 24 | (UInt64)TxAn[2] << 16 | (UInt64)TxAn[1] << 8 | TxAn[0];
                if ((Ret = source_WriteAn(An, 3)) != 0)
                    return Ret;

                if ((Ret = source_WriteAksv()) != 0)
                    return Ret;

                // Started or restarted after every Aksv write, so Main_RepStopWatch measures from
                // the last Aksv write.
                if (Main_RepStopWatch == null)
                    Main_RepStopWatch = Stopwatch.StartNew();
                else
                    Main_RepStopWatch.Restart();
                nRepeatAn--;
            }

            // Bcaps is read again after the An/Aksv writes and before the key engine starts.
            if ((Ret = source_ReadBCaps(ref BCaps, 1, Sink11Features_Support, 3, 0, 1, 0)) != 0)
                return Ret;

            UInt64 Km = 0;
            // Km is returned by reference, and the R0 comparison and the M0 calculation below both
            // use it.
            if ((Ret = source_HdcpEng_Start(An, Bksv, TxKey, ref Km, bRepeater)) != 0)
                return Ret;

            if ((Ret = source_CompareR0(An, Km, bRepeater, bShortRead, b128FrameRead)) != 0)
                return Ret;

            if ((Ret = calculate_M0(An, Km, ref M0, bRepeater, bShortRead, b128FrameRead)) != 0)
                return Ret;

            // With bRepeater_time_record, the timer restarts again after M0, so it measures from
            // just before encryption is enabled.
            if (bRepeater_time_record)
            {
                Main_RepStopWatch.Restart();
            }

            hdcp_enable(source, 0);
            print_log("\r\n");
            return 0;
        }
        /// <summary>
        /// Polls Bcaps until the READY bit is set or poll_time ms pass. Returns 0 when ready,
        /// Error_source_test when reads keep failing, and 1 on timeout. BCaps holds the last value
        /// read successfully.
        /// </summary>
        private uint source_poll_readybit(ref byte BCaps, uint bRepeater = 1, uint b11Feat_Support = 0, uint reTryTimes = 3, uint poll_time = 600)
        {
            uint Ret;
            uint status = 0;
            // Sub_RepStopWatch is replaced on every call.
            Sub_RepStopWatch = Stopwatch.StartNew();
            do
            {
                // Sleeps in 100 ms steps, then only for the time left. With poll_time 600 and 550
                // ms gone, it sleeps 50 ms and then reads once more.
                if (Sub_RepStopWatch.ElapsedMilliseconds + 100 <= poll_time)
                {
                    Thread.Sleep(100);
                }
                else
                {
                    if (Sub_RepStopWatch.ElapsedMilliseconds < poll_time)
                    {
                        int tmp = (int)Sub_RepStopWatch.ElapsedMilliseconds;
                        Thread.Sleep((int)poll_time - tmp);
                    }
                }

                byte tmpBCaps = 0;
                Ret = source_ReadBCaps(ref tmpBCaps, bRepeater, b11Feat_Support, 3, 0, 1, 0);
                // reTryTimes is one budget for the whole poll and is not reset per read. With the
                // default of 3, at most three retries happen over all reads.
                while (Ret != 0 && reTryTimes != 0)
                {
                    print_log(string.Format("{0,-4}Retry to Read Bcaps\r\n", ""));
                    Ret = source_ReadBCaps(ref tmpBCaps, bRepeater, b11Feat_Support, 3, 0, 1, 0);
                    reTryTimes--;
                }
                if (Ret != 0)
                {
                    print_result(string.Format("{0,-4}Error[ReadBCaps]: NO response for the read access of BCaps!\r\n", ""));
                    return Error_source_test;
                }

                BCaps = tmpBCaps;
                if ((BCaps & BCAPS_READY_MASK) == BCAPS_READY_MASK)
                {
                    print_log(string.Format("{0,-4}DUT's ready bit is 1\r\n", ""));
                    status = 1;
                }

            } while ( Sub_RepStopWatch.ElapsedMilliseconds <= poll_time && status == 0);

            if (status == 1)
                return 0;

            print_result("Error[ReadBcaps]: polling bcaps ready bit time out\r\n");
            return 1;
        }

    }
}  // namespace HDCP1xBasic
