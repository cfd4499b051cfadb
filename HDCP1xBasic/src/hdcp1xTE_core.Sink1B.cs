/*
 * Builds the sink-side tests in which the tester acts as an HDCP 1.x repeater and checks the
 * timing of a device under test. sink_1B_01 and sink_1B_02 load the repeater's KSV configuration
 * and KSV memory, then poll the DDC event FIFO and feed each entry to ParseAction until
 * authentication finishes, the video status reports a fault, the retry limit is hit or the timeout
 * expires. Afterwards the recorded FirstActionList is scanned by sink_1B_01_TimingChecking or
 * IrregularRepCheckingTiming, each entry carrying an action code in its low 17 bits and a tick
 * timestamp above them. CalcVpH computes the repeater's V' value and writes it into the five V'
 * registers.
 */
using System;
using System.Linq;
using System.Diagnostics;
namespace HDCP1xBasic
{
    public partial class hdcp1xTE_core
    {
        /// <summary>
        /// Builds the SHA-1 input as the receiver ID list (5 bytes per device), then BStatus as two
        /// bytes low byte first, then M0 as eight bytes low byte first. With devCnt = 2 the buffer
        /// is 10 + 2 + 8 = 20 bytes. M0 comes from HDCPAuthenticationCal using the Km derived from
        /// RxKey and the transmitter's Aksv. The method always returns 0 and only reports its
        /// result through the register writes.
        /// </summary>
        private uint CalcVpH(byte[] receiverIdList, uint devCnt, ulong tBStatus, ulong tAn, ulong tAksv, uint incorrect_vp = 0)
        {
            uint i = 0;
            ulong Km = 0;
            Km = FXintf.GetKm(RxKey, tAksv);
            ulong M0 = 0, R0 = 0, tAks = 0;
            byte[] hash_input = new byte[20];
            byte[] m_input = new byte[devCnt * 5 + 2 + 8];
            FXintf.HDCPAuthenticationCal(Km, 0x01, tAn, ref R0, ref tAks, ref M0);
            // When this loop ends, i equals devCnt * 5, which is where BStatus starts;
            // receiverIdList must hold at least that many bytes.
            for (i = 0; i < devCnt * 5; i++)
            {
                m_input[i] = receiverIdList[i];
            }
            m_input[i++] = (byte)(tBStatus & 0xff);
            m_input[i++] = (byte)(tBStatus >> 8);
            // i is devCnt * 5 + 2 here, so M0 fills the last eight bytes, least significant byte
            // first.
            for (int j = 0; j < 8; j++)
            {
                m_input[i + j] = (byte)(M0 & 0xff);
                M0 >>= 8;
            }
            FXintf.Sha1Cal(m_input, devCnt * 5 + 2 + 8, ref hash_input);

            i = 0;
            // A nonzero incorrect_vp writes all ones to every V' register, so the device reads a
            // V' that does not match the hash.
            if (incorrect_vp != 0)
            {
                FXintf.wregWrite(rpt_V_H0_Addr, uint.MaxValue);
                FXintf.wregWrite(rpt_V_H1_Addr, uint.MaxValue);
                FXintf.wregWrite(rpt_V_H2_Addr, uint.MaxValue);
                FXintf.wregWrite(rpt_V_H3_Addr, uint.MaxValue);
                FXintf.wregWrite(rpt_V_H4_Addr, uint.MaxValue);
            }
            else
            {
                // Each register takes four hash bytes, first byte most significant; bytes 0x12,
                // 0x34, 0x56 and 0x78 become 0x12345678. The five registers use all 20 SHA-1 bytes
                // in order.
                FXintf.wregWrite(rpt_V_H0_Addr, (uint)((hash_input[i++] << 24) | (hash_input[i++] << 16) | (hash_input[i++] << 8) | hash_input[i++]));
                FXintf.wregWrite(rpt_V_H1_Addr, (uint)((hash_input[i++] << 24) | (hash_input[i++] << 16) | (hash_input[i++] << 8) | hash_input[i++]));
                FXintf.wregWrite(rpt_V_H2_Addr, (uint)((hash_input[i++] << 24) | (hash_input[i++] << 16) | (hash_input[i++] << 8) | hash_input[i++]));
                FXintf.wregWrite(rpt_V_H3_Addr, (uint)((hash_input[i++] << 24) | (hash_input[i++] << 16) | (hash_input[i++] << 8) | hash_input[i++]));
                FXintf.wregWrite(rpt_V_H4_Addr, (uint)((hash_input[i++] << 24) | (hash_input[i++] << 16) | (hash_input[i++] << 8) | hash_input[i++]));
            }
            return 0;
        }
        /// <summary>
        /// Checks the action log of a repeater authentication. The first scan runs to the first
        /// action-0 entry that comes after both an action-3 and an action-6 entry, and checks the
        /// R0' timing on the way. The second scan collects which action codes occur after that
        /// point, and dev_cnt picks which of them must or must not appear. It returns 0 on success
        /// and Error_sink_test with a printed message otherwise.
        /// </summary>
        private uint sink_1B_01_TimingChecking(uint dev_cnt, uint WriteAnCount = 1)
        {
            uint C = 0;
            ulong tsChip = 0;
            ulong tsAksv = 0;
            ulong tsR0p = 0;
            ulong tsVpH4 = 0;
            int i = 0;
            // With more than one expected authentication, the scan skips ahead to the
            // g_authe_count-th action-5 entry, so only the last authentication is judged.
            if (g_authe_count > 1)
            {
                if (WriteAnCount < g_authe_count)
                {
                    print_result(string.Format("{0,-4}Error: Authentication Count is {1}, expect Authe_Count[{2}] times!\r\n", "", WriteAnCount, g_authe_count));
                    return Error_sink_test;
                }
                uint count = 0;
                for (i = 0; i < FirstActionList.Count; i++)
                {
                    tsChip = Convert.ToUInt64(FirstActionList[i]) & 0x1ffff;
                    if (tsChip == 0x5)
                    {
                        count++;
                        if (count >= g_authe_count) break;
                    }
                }
                // Steps back one, so the next scan starts on the entry just before the matching
                // action-5 entry. If no match was found, it starts on the last entry.
                i -= 1;
            }
            // C collects a bit for each action code seen, 1 << code, so 0x40 is action 6 and 0x8
            // is action 3.
            for (; i < FirstActionList.Count; i++)
            {
                tsChip = Convert.ToUInt64(FirstActionList[i]) & 0x1ffff;
                C |= (uint)(1 << (int)tsChip);
                if (tsChip == 0x0)
                {
                    if (((C & 0x40) == 0x40) && ((C & 0x8) == 0x8))
                    {
                        tsVpH4 = Convert.ToUInt64(FirstActionList[i]) >> 17;
                        break;
                    }
                }
                if (tsChip == 0x3)
                {
                    tsAksv = Convert.ToUInt64(FirstActionList[i]) >> 17;
                }
                else if (tsChip == 0x6)
                {
                    tsR0p = Convert.ToUInt64(FirstActionList[i]) >> 17;
                    if (tsAksv != 0)
                    {
                        // The timestamp difference is divided by 50000 to give the milliseconds
                        // the message quotes. A gap of 4,000,000 ticks gives 80 ms, which is below
                        // 100 and fails.
                        if ((tsR0p - tsAksv) / 50000 < 100)
                        {
                            print_result(string.Format("{0,-4}Error[T103]: Read R0' less than 100ms reading after Write Aksv!\r\n", ""));
                            return Error_sink_test;
                        }
                    }
                }
            }
            // Both timestamps stay 0 unless their entries were found, so 0 means the step never
            // happened.
            if (tsR0p == 0)
            {
                print_result(string.Format("{0,-4}Error: DUT does not read R0'!\r\n", ""));
                return Error_sink_test;
            }
            else if (tsVpH4 == 0)
            {
                print_result(string.Format("{0,-4}Error[T202]:DUT does not read Bcaps after reading R0'!\r\n", ""));
                return Error_sink_test;
            }
            if ((C & 0x1) == 0)
            {
                if ((tsVpH4 - tsR0p) / 50000 < 5000)
                {
                    print_result(string.Format("{0,-4}Error[T202]:DUT does not read Bcaps within 5 seconds after reading R0'! (Refer to 'Ref-1B-1')\r\n", ""));
                    return Error_sink_test;
                }
            }

            // The second scan starts on the entry where the first one stopped and records every
            // later action code.
            C = 0;
            for (; i < FirstActionList.Count; i++)
            {
                tsChip = Convert.ToUInt64(FirstActionList[i]) & 0x1ffff;
                C |= (uint)(1 << (int)tsChip);
            }
            // With no downstream devices, bit 13 (the KSV list read, per the messages) must not
            // appear. Bit 18 then decides whether bit 5 or bit 7 is the passing outcome.
            if (dev_cnt == 0)
            {
                if ((C & 0x2000) == 0x2000)
                {
                    print_result(string.Format("{0,-4}Error[T204]:DUT read KSV list! (Refer to 'Ref-1B-2')\r\n", ""));
                    return Error_sink_test;
                }
                // Without bit 18, bit 5 passes, bit 7 fails, and neither one falls through to the
                // final return of 0.
                if ((C & 0x40000) == 0)
                {
                    if ((C & 0x20) == 0x20) return 0;
                    if ((C & 0x80) == 0x80)
                    {
                        print_result(string.Format("{0,-4}Error[T204]:DUT does not complete reading V' but DUT completes the authentication!\r\n", ""));
                        return Error_sink_test;
                    }
                }
                else
                {
                    if ((C & 0x20) == 0x20)
                    {
                        print_result(string.Format("{0,-4}Error:DUT does not begin third part of authentication after reading all V'!\r\n", ""));
                        return Error_sink_test;
                    }
                    if ((C & 0x80) == 0x80)
                    {
                        return 0;
                    }
                    else
                    {
                        print_result(string.Format("{0,-4}Error[T204]:DUT does not begin third part of authentication!\r\n", ""));
                        return Error_sink_test;
                    }
                }
            }
            else
            {
                // With downstream devices, bits 13, 18 and 7 must all be present.
                if ((C & 0x2000) == 0)
                {
                    print_result(string.Format("{0,-4}Error[T203]:DUT does not read KSV list! (Refer to 'Ref-1B-2')\r\n", ""));
                    return Error_sink_test;
                }
                if ((C & 0x40000) == 0)
                {
                    print_result(string.Format("{0,-4}Error[T204]:DUT does not complete reading V'! (Refer to 'Ref-1B-3' and 'Ref-1B-7')\r\n", ""));
                    return Error_sink_test;
                }
                if ((C & 0x80) == 0)
                {
                    print_result(string.Format("{0,-4}Error[T204]:DUT does not complete reading Ri''!\r\n", ""));
                    return Error_sink_test;
                }
            }
            return 0;
        }        
        /// <summary>
        /// Runs one repeater authentication. dev_cnt and dev_depth go into the KSV configuration
        /// register, and the first dev_cnt * 5 bytes of g_ReceiverID_List go into KSV memory.
        /// b3CTest and b3BTest change the setup for the inter-board variants. With check_timing
        /// set, CheckingTiming runs first and sink_1B_01_TimingChecking runs only if it returns 0.
        /// </summary>
        private uint sink_1B_01(uint dev_cnt, uint dev_depth, bool check_timing = true, uint b3BTest = 0, uint b3CTest = 0)
        {
            uint ret = 0;
            uint i = 0;
            {
                reg_casc_exceed = 0;
                reg_depth = dev_depth;
                reg_dev_cnt = dev_cnt;
                reg_dev_exceed = 0;
                reg_repeater = 1;
                reg_fifo_rdy = 0;
                // Packs the fields into one word: cascade-exceeded at bit 27, depth from bit 24,
                // device-exceeded at bit 23, device count from bit 16, the repeater flag at bit 6
                // and FIFO-ready at bit 5. FIFO-ready is written as 0 here.
                FXintf.wregWrite(KsvConfAddr, (reg_casc_exceed << 27) | (reg_depth << 24) | (reg_dev_exceed << 23) | (reg_dev_cnt << 16) | (reg_repeater << 6) | (reg_fifo_rdy << 5));
                for (i = 0; i < reg_dev_cnt * 5; i++)
                {
                    reg_blk_mem_ksv_addr = i;
                    reg_blk_mem_ksv_din = g_ReceiverID_List[i];
                    reg_blk_mem_ksv_we = 0;
                    // Each KSV byte is written twice, first with bit 31 clear and then with it
                    // set, so the address (from bit 16) and the data are already in place when bit
                    // 31 rises.
                    FXintf.wregWrite(KsvMemRegAddr, (reg_blk_mem_ksv_we << 31) | (reg_blk_mem_ksv_addr << 16) | reg_blk_mem_ksv_din);
                    reg_blk_mem_ksv_we = 1;
                    FXintf.wregWrite(KsvMemRegAddr, (reg_blk_mem_ksv_we << 31) | (reg_blk_mem_ksv_addr << 16) | reg_blk_mem_ksv_din);
                }
                uint Fifo_Read_H;
                uint Fifo_Read_L;
                uint RxCtrl = FXintf.wregRead(RxCtrlRegAddr);
                ActionInit();
                sink_init(1, 0, 0, 0, 0);
                // Presetting g_WriteAnCount to g_authe_count - 1 means the loop's
                // authentication-count condition needs only one more An write.
                if (b3CTest != 0)
                {
                    sink_WregWriteBit(ext_source_inter_board_addr, sink_init_done, sink_init_done);
                    g_WriteAnCount = g_authe_count - 1;
                }
                if (b3BTest != 0)
                {
                    sink_WregWriteBit(ext_source_inter_board_addr, sink_init_done | source_test_done | repeater_ready_bit | second_auth_done | source_require_hpd, 0);
                    set_side_rx_ready();
                }
                uint T_OUT = g_time_out;
                uint previous_TE_Status = 0;
                uint previous_RipCount = 0;
                uint bstatus_has_valid = 0;
                // Used only when dev_cnt is 0; it is set once an entry with top byte 0x43 is seen.
                uint stage_First_Ext_Wr = 0;
                Main_StopWatch = Stopwatch.StartNew();
                // The loop keeps running until the Ri' reads have been seen at least RipCheckCount
                // times and at least g_authe_count An writes have happened. The checks inside can
                // end it earlier.
                while (((TE_Status & ReadRipDetected_Bit) == 0 || RipCount < RipCheckCount) || g_WriteAnCount < g_authe_count)
                {
                    if (g_WriteAnCount >= g_WriteAnMax) break;
                    VideoStatus = check_status();
                    // Any bit set in the low four bits of the video status stops polling at once.
                    if ((VideoStatus & 0xF) != 0)
                    {
                        print_result(string.Format("VideoStatus:0x{0:x4}\r\n", VideoStatus));
                        break;
                    }
                    RxCtrl = FXintf.wregRead(RxCtrlRegAddr);
                    if (dev_cnt != 0)
                    {
                        if ((RxCtrl & reg_ddc_event_fifo_empty_bit) == 0)
                        {
                            // Setting the read bit pops one FIFO entry; its high and low words are
                            // then read and parsed. At most one entry is handled per pass.
                            FXintf.wregWrite(RxCtrlRegAddr, RxCtrl | reg_ddc_event_fifo_rd_bit);
                            Fifo_Read_H = FXintf.wregRead(FifoDataOutHighAddr);
                            Fifo_Read_L = FXintf.wregRead(FifoDataOutLowAddr);
                            ParseAction(Fifo_Read_H, Fifo_Read_L);
                        }
                    }
                    else
                    {
                        if ((RxCtrl & reg_ddc_event_fifo_empty_bit) == 0)
                        {
                            FXintf.wregWrite(RxCtrlRegAddr, RxCtrl | reg_ddc_event_fifo_rd_bit);
                            Fifo_Read_H = FXintf.wregRead(FifoDataOutHighAddr);
                            Fifo_Read_L = FXintf.wregRead(FifoDataOutLowAddr);
                            ParseAction(Fifo_Read_H, Fifo_Read_L);
                            // After an entry with top byte 0x43, the next entry with any other top
                            // byte disconnects the sink and ends the loop.
                            if ((Fifo_Read_H >> 24) == 0x43)
                            {
                                stage_First_Ext_Wr = 1;
                            }
                            else if ((stage_First_Ext_Wr != 0))
                            {
                                hdmi_disconnected(sink);
                                break;
                            }
                            else if(((Fifo_Read_H >> 24) & 0xFF) == 0x14)
                            {
                                // Once more than g_authe_count entries with top byte 0x14 have
                                // been seen, video checking is turned off and the sink is
                                // disconnected.
                                bstatus_has_valid++;
                                if (bstatus_has_valid > g_authe_count)
                                {
                                    g_CheckingVideo = false;
                                    hdmi_disconnected(sink);
                                    break;
                                }
                            }
                        }
                    }
                    // && binds tighter than ||, so a change in RipCount restarts the timer only
                    // while RipCount is still below RipCheckCount. A change in TE_Status always
                    // restarts it.
                    if (previous_TE_Status != TE_Status || previous_RipCount != RipCount && RipCount < RipCheckCount)
                    {
                        previous_RipCount = RipCount;
                        previous_TE_Status = TE_Status;
                        Main_StopWatch.Restart();
                    }
                    else if (Main_StopWatch.ElapsedMilliseconds >= T_OUT)
                    {
                        // T_OUT milliseconds without progress ends the loop; the timing checks
                        // below then judge whatever was recorded.
                        print_result(string.Format("{0,-4}Time out, Authentication Times[{1}]!\r\n", "", g_WriteAnCount));
                        break;
                    }
                }
                if (dev_cnt != 0)
                {
                    DumpAction(0x14, 0x14, 0x14, 1);
                }
                else
                {
                    DumpAction(0x14, 0x14, 0x14, 1);
                }
                // The delay log is printed and then cleared, so it does not carry over into the
                // next test.
                print_result(g_delay_log);
                g_delay_log = "";
                if (b3BTest != 0)
                {
                    set_side_rx_done();
                }
                if (check_timing)
                {
                    // The third argument tells CheckingTiming whether the retry limit g_WriteAnMax
                    // was reached.
                    ret = CheckingTiming(WriteAksvDetected_Bit, 1, g_WriteAnCount >= g_WriteAnMax, g_WriteAnCount);
                    if (ret != 0) return ret;
                    ret = sink_1B_01_TimingChecking(dev_cnt, g_WriteAnCount);
                }
            }
            return ret;
        }        
        private uint sink_1B_01a()
        {
            // Uses g_max_ksv devices with depth capped at 7; for example, 9 devices give depth 7
            // and 3 devices give depth 3.
            return sink_1B_01(g_max_ksv, (g_max_ksv > 7) ? 7 : g_max_ksv);
        }
        private uint sink_1B_01b()
        {
            // Runs with no downstream devices and depth 0, which selects the dev_cnt == 0 paths in
            // the loop and in the timing check.
            return sink_1B_01(0, 0);
        }
        private uint sink_1B_02()
        {
            uint ret = 0;
            // Makes a reauthentication warning from IrregularRepCheckingTiming count as a failure
            // for this test and any later test, since the flag is not reset here.
            g_WarningAsError = true;
            uint i = 0;
            reg_casc_exceed = 0;
            reg_dev_exceed = 0;
            reg_dev_cnt = g_max_ksv;
            if (reg_dev_cnt > 7) reg_depth = 7;
            else reg_depth = reg_dev_cnt;
            reg_repeater = 1;
            reg_fifo_rdy = 0;
            FXintf.wregWrite(KsvConfAddr, (reg_casc_exceed << 27) | (reg_depth << 24) | (reg_dev_exceed << 23) | (reg_dev_cnt << 16) | (reg_repeater << 6) | (reg_fifo_rdy << 5));
            for (i = 0; i < reg_dev_cnt * 5; i++)
            {
                reg_blk_mem_ksv_addr = i;
                reg_blk_mem_ksv_din = g_ReceiverID_List[i];
                reg_blk_mem_ksv_we = 0;
                FXintf.wregWrite(KsvMemRegAddr, (reg_blk_mem_ksv_we << 31) | (reg_blk_mem_ksv_addr << 16) | reg_blk_mem_ksv_din);
                reg_blk_mem_ksv_we = 1;
                FXintf.wregWrite(KsvMemRegAddr, (reg_blk_mem_ksv_we << 31) | (reg_blk_mem_ksv_addr << 16) | reg_blk_mem_ksv_din);
            }
            uint Fifo_Read_H;
            uint Fifo_Read_L;
            uint RxCtrl = FXintf.wregRead(RxCtrlRegAddr);
            ActionInit();
            sink_init(1, 0, 0, 0, 0);
            uint T_OUT = g_time_out;
            uint previous_TE_Status = 0;
            uint previous_RipCount = 0;
            Main_StopWatch = Stopwatch.StartNew();
            // Unlike sink_1B_01, the retry limit is part of the loop condition instead of a break
            // inside the loop.
            while ((((TE_Status & ReadRipDetected_Bit) == 0 || RipCount < RipCheckCount) || g_WriteAnCount < g_authe_count) && g_WriteAnCount < g_WriteAnMax)
            {
                VideoStatus = check_status();
                if ((VideoStatus & 0xF) != 0)
                {
                    print_result(string.Format("VideoStatus:0x{0:x4}\r\n", VideoStatus));
                    break;
                }
                RxCtrl = FXintf.wregRead(RxCtrlRegAddr);
                if ((RxCtrl & reg_ddc_event_fifo_empty_bit) == 0)
                {
                    FXintf.wregWrite(RxCtrlRegAddr, RxCtrl | reg_ddc_event_fifo_rd_bit);
                    Fifo_Read_H = FXintf.wregRead(FifoDataOutHighAddr);
                    Fifo_Read_L = FXintf.wregRead(FifoDataOutLowAddr);
                    ParseAction(Fifo_Read_H, Fifo_Read_L);
                    // An entry whose top byte is 9 disconnects the sink and ends the first phase.
                    if (((Fifo_Read_H >> 24) & 0xFF) == 9)
                    {
                        hdmi_disconnected(sink);
                        break;
                    }
                }
                if (previous_TE_Status != TE_Status || previous_RipCount != RipCount && RipCount < RipCheckCount)
                {
                    previous_RipCount = RipCount;
                    previous_TE_Status = TE_Status;
                    Main_StopWatch.Restart();
                }
                else if (Main_StopWatch.ElapsedMilliseconds >= T_OUT)
                {
                    print_result(string.Format("{0,-4}Time out, Authentication Times[{1}]!\r\n", "", g_WriteAnCount));
                    break;
                }
            }
            DumpAction(0x14, 0x14, 0x14, 1);
            // The first phase is judged against the R0' read. Only if that passes does the second
            // phase below run.
            ret = CheckingTiming(ReadR0pDetected_Bit, 1, g_WriteAnCount >= g_WriteAnMax, g_WriteAnCount);
            if (ret != 0)
            {
                return ret;
            }
            else
            {
                print_log(string.Format("{0,-4}Attempt to restart hdcp after R0'\r\n", ""));
                print_log(">> TE has de-asserted HPD\r\n");
                // Fifo_Read_H is cleared so the 0x14 check in the second loop does not react to
                // the last entry of the first phase.
                previous_TE_Status = 0;
                Fifo_Read_H = 0;
                Fifo_Read_L = 0;
                ActionInit();
                reg_casc_exceed = 0;
                reg_dev_exceed = 0;
                reg_dev_cnt = g_max_ksv;
                if (reg_dev_cnt > 7) reg_depth = 7;
                else reg_depth = reg_dev_cnt;
                reg_repeater = 1;
                reg_fifo_rdy = 0;
                // The KSV configuration is written again but KSV memory is not, so the second
                // phase reuses the bytes already loaded.
                FXintf.wregWrite(KsvConfAddr, (reg_casc_exceed << 27) | (reg_depth << 24) | (reg_dev_exceed << 23) | (reg_dev_cnt << 16) | (reg_repeater << 6) | (reg_fifo_rdy << 5));
                // HPD is reasserted after the earlier disconnect, and the device is expected to
                // start a new authentication.
                hdmi_connected(sink, 1);
                print_log(">> TE has asserted HPD\r\n");
                Main_StopWatch.Restart();

                while ((((TE_Status & ReadRipDetected_Bit) == 0 || RipCount < RipCheckCount) || g_WriteAnCount < g_authe_count) && g_WriteAnCount < g_WriteAnMax)
                {
                    VideoStatus = check_status();
                    if ((VideoStatus & 0xF) != 0)
                    {
                        print_result(string.Format("VideoStatus:0x{0:x4}\r\n", VideoStatus));
                        break;
                    }
                    RxCtrl = FXintf.wregRead(RxCtrlRegAddr);
                    if ((RxCtrl & reg_ddc_event_fifo_empty_bit) == 0)
                    {
                        FXintf.wregWrite(RxCtrlRegAddr, RxCtrl | reg_ddc_event_fifo_rd_bit);
                        Fifo_Read_H = FXintf.wregRead(FifoDataOutHighAddr);
                        Fifo_Read_L = FXintf.wregRead(FifoDataOutLowAddr);
                        ParseAction(Fifo_Read_H, Fifo_Read_L);
                    }
                    // Here only a TE_Status change restarts the timer. Fifo_Read_H keeps the last
                    // entry read, even when no entry was popped on this pass.
                    if (previous_TE_Status != TE_Status)
                    {
                        previous_TE_Status = TE_Status;
                        // A status change seen while the last entry's top byte is 0x14 disconnects
                        // the sink and ends the second phase.
                        if (((Fifo_Read_H >> 24) & 0xFF) == 0x14)
                        {
                            hdmi_disconnected(sink);
                            break;
                        }
                        Main_StopWatch.Restart();
                    }
                    else if (Main_StopWatch.ElapsedMilliseconds >= T_OUT)
                    {
                        print_result(string.Format("{0,-4}Time out, Authentication Times[{1}]!\r\n", "", g_WriteAnCount));
                        break;
                    }
                }
                // The second phase is checked against the Aksv write with the An-write count
                // reached so far.
                DumpAction(0x14, 0x14, 3, g_WriteAnCount);
                ret = CheckingTiming(WriteAksvDetected_Bit, 1, g_WriteAnCount >= g_WriteAnMax, g_WriteAnCount);
                if (ret != 0)
                {
                    return ret;
                }
                return 0;
            }
        }
        
        private uint sink_1B_02a()
        {            
            // Runs only when g_cp_edid_hpd is 0; inside this branch the message always prints
            // "Yes".
            if (g_cp_edid_hpd != 0)
            {
                print_result(string.Format("{0,-4}Cp-Edid_Hpd={1}, Skip Test!\r\n", "", (g_cp_edid_hpd!=0)?"Yes":"No"));
                return Error_skip_test;
            }
            return sink_1B_02();
        }
        private uint sink_1B_02b()
        {
            // Variants b and c run only when g_cp_edid_hpd is nonzero; in their skip branches the
            // message always prints "No".
            if (g_cp_edid_hpd == 0)
            {
                print_result(string.Format("{0,-4}Cp-Edid_Hpd={1}, Skip Test!\r\n", "", (g_cp_edid_hpd != 0) ? "Yes" : "No"));
                return Error_skip_test;
            }
            return sink_1B_02();
        }
        private uint sink_1B_02c()
        {
            if (g_cp_edid_hpd == 0)
            {
                print_result(string.Format("{0,-4}Cp-Edid_Hpd={1}, Skip Test!\r\n", "", (g_cp_edid_hpd != 0) ? "Yes" : "No"));
                return Error_skip_test;
            }
            return sink_1B_02();
        }        
        /// <summary>
        /// Judges the action log for repeater tests with irregular responses. ErrorStep picks which
        /// checks apply after the Bcaps poll. The exceeded flags move the scan to the
        /// g_authe_count-th authentication. It returns 0, Error_sink_test, or Warning_sink_test
        /// when reauthentication is missing and g_WarningAsError is set.
        /// </summary>
        private uint IrregularRepCheckingTiming(uint ErrorStep, uint dev_cnt = 1, uint max_cascade_exceeded = 0, uint max_devs_exceeded = 0, bool ReauthExceeded = false, uint WriteAnCount = 1, uint badVp = 0, uint HDCPDis_Timeout = 0)
        {
            uint C=0;

            ulong bcaps_time = 0;
            ulong tsChip = 0;
            ulong tsVpH4 = 0;
            ulong tsR0p = 0;
            ulong tsBrd = 0;
            ulong tsPoll = 0;
            int i = 0;
            // Reaching the retry limit fails the check before the log is read.
            if (ReauthExceeded)
            {
                print_result(string.Format("{0,-4}Error: Reauthentication exceed {1} times!\r\n", "", g_WriteAnMax));
                return Error_sink_test;
            }
            if (max_cascade_exceeded != 0 || max_devs_exceeded != 0)
            {
                if (WriteAnCount < g_authe_count)
                {
                    print_result(string.Format("{0,-4}Error: Authentication Count is {1}, expect Authe_Count[{2}] times!\r\n", "", WriteAnCount, g_authe_count));
                    return Error_sink_test;
                }
                uint count = 0;

                // Moves to the g_authe_count-th action-5 entry and keeps the latest action-3
                // timestamp in tsBrd, which serves as the reference for the R0' gap.
                for (i = 0; i < FirstActionList.Count; i++)
                {
                    tsChip = Convert.ToUInt64(FirstActionList[i]) & 0x1ffff;
                    if (tsChip == 0x5)
                    {
                        count++;
                        if (count >= g_authe_count) break;
                    }
                    else if (tsChip == 0x3)
                    {
                        tsBrd = Convert.ToUInt64(FirstActionList[i]) >> 17;
                    }
                }
                i -= 1;
            }
            // Without either exceeded flag, the scan covers the whole log from the first entry.
            if (max_cascade_exceeded == 0 && max_devs_exceeded == 0) i = 0;
            // This scan stops on the first action-0 entry after an action-6 entry. It also records
            // the latest action-3 timestamp and the first action-1 timestamp.
            for (; i < FirstActionList.Count; i++)
            {
                tsChip = Convert.ToUInt64(FirstActionList[i]) & 0x1ffff;
                C |= (uint)(1 << (int)tsChip);
                if (tsChip == 0x0)
                {
                    if ((C & 0x40) == 0x40)
                    {
                        tsVpH4 = Convert.ToUInt64(FirstActionList[i]) >> 17;
                        break;
                    }
                }
                else if (tsChip == 0x3)
                {
                    tsBrd = Convert.ToUInt64(FirstActionList[i]) >> 17;
                }
                else if (tsChip == 0x6)
                {
                    tsR0p = Convert.ToUInt64(FirstActionList[i]) >> 17;
                    // The gap is measured from tsBrd. A zero WriteAksvTime is reported as R0'
                    // being read before the Aksv write.
                    if (WriteAksvTime != 0)
                    {
                        if ((tsR0p - tsBrd) / 50000 < 100)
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
                else if (bcaps_time == 0 && tsChip == 0x1)
                {
                    bcaps_time = Convert.ToUInt64(FirstActionList[i]) >> 17;
                }
            }
            if (tsR0p == 0)
            {
                print_result(string.Format("{0,-4}Error: DUT does not read R0'!\r\n", ""));
                return Error_sink_test;
            }
            else if (tsVpH4 == 0)
            {
                print_result(string.Format("{0,-4}Error[T202]:DUT does not read Bcaps after reading R0'!\r\n", ""));
                return Error_sink_test;
            }
            else if ((tsVpH4 - tsR0p) / 50000 >= 5000)
            {
                // At 50000 ticks per millisecond, a gap of 260,000,000 ticks is 5200 ms, which is
                // 5000 or more and fails.
                print_result(string.Format("{0,-4}Error[T202]:DUT does not read Bcaps within 5 seconds after reading R0'!\r\n", ""));
                return Error_sink_test;
            }

            C = 0;
            // This scan starts on the stop entry itself, so tsPoll starts as tsVpH4 and then moves
            // to each later action-0 timestamp. It stops at the next action-3 entry, treated as
            // the start of a new authentication.
            while (i < FirstActionList.Count)
            {
                tsChip = Convert.ToUInt64(FirstActionList[i]) & 0x1ffff;
                C |= (uint)(1 << (int)tsChip);
                if (tsChip == 0x0)
                {
                    if (tsVpH4 != 0)
                    {
                        tsPoll = Convert.ToUInt64(FirstActionList[i]) >> 17;
                    }
                }
                else if (tsChip == 0x1)
                {
                    if (bcaps_time == 0 && tsChip == 0x1)
                    {
                        bcaps_time = Convert.ToUInt64(FirstActionList[i]) >> 17;
                    }
                }
                else if (tsChip == 0x3)
                {
                    // When Bstatus is the step under test, bit 1 must already be set when the new
                    // Aksv write arrives.
                    if (ErrorStep == ReadBstatusDetected_Bit)
                    {
                        if ((C & 0x2) == 0)
                        {
                            print_result(string.Format("{0,-4}Error:DUT does not read Bstatus!\r\n", ""));
                            return Error_sink_test;
                        }
                    }
                    // Breaking here leaves bit 3 set in C. The final reauthentication warning
                    // therefore fires only when no action-3 entry follows.
                    break;
                }
                i += 1;
            }

            if (ErrorStep == ReadBcapsDetected_Bit)
            {
                // The last poll must come at least 4750 ms after the R0' read: 237,500,000 ticks
                // or more passes.
                if ((tsPoll - tsR0p) / 50000 < 4750)
                {
                    print_result(string.Format("{0,-4}Error[T202]:DUT does not poll Bcaps within 5 seconds!\r\n", ""));
                    return Error_sink_test;
                }
                // Bit 11 without bit 12 is reported as encrypted video not being disabled.
                if (((C & 0x1000) == 0) && ((C & 0x800) == 0x800))
                {
                    print_result(string.Format("{0,-4}Error: DUT did not disable encrypted video after reading BCAPS with READY bit is zero!\r\n", ""));
                    return Error_sink_test;
                }
            }

            // The same bit 11 versus bit 12 rule applies when the exceeded flags are set.
            if (max_cascade_exceeded != 0 || max_devs_exceeded != 0)
            {
                if ((C & 0x1000) != 0x1000 && ((C & 0x800) == 0x800))
                {
                    print_result(string.Format("{0,-4}Error: DUT send encrypted video after read Bstatus (MAX_DEVICE_EXCEEDED or MAX_CASCADE_EXCEEDED bit is set)\r\n", ""));
                    return Error_sink_test;
                }
            }
            // With devices present and V' as the step under test, the KSV list (bit 13), Bstatus
            // (bit 1) and a complete V' read (bit 18) are all required before the video check.
            if (ErrorStep == ReadVpH4Detected_Bit && dev_cnt != 0)
            {
                if ((C & 0x2000) == 0)
                {
                    print_result(string.Format("{0,-4}Error[T203]:DUT does not read KSV list!\r\n", ""));
                    return Error_sink_test;
                }
                if ((C & 0x2) == 0)
                {
                    print_result(string.Format("{0,-4}Error:DUT does not read Bstatus!\r\n", ""));
                    return Error_sink_test;
                }
                if ((C & 0x40000) != 0x40000)
                {
                    print_result(string.Format("{0,-4}Error[T204]:DUT does not complete reading V'!\r\n", ""));
                    return Error_sink_test;
                }
                if (((C & 0x1000) != 0x1000) && ((C & 0x800) == 0x800))
                {
                    print_result(string.Format("{0,-4}Error: DUT did not disable encrypted video after reading invalid V'!\r\n", ""));
                    return Error_sink_test;
                }
            }
            else if (ErrorStep == ReadPartVpDetected_Bit && dev_cnt == 0)
            {
                // With no devices, a KSV list read fails, and Bstatus plus the video check are
                // still required.
                if ((C & 0x2000) == 0x2000)
                {
                    print_result(string.Format("{0,-4}Error[T203]:DUT read KSV list!\r\n", ""));
                    return Error_sink_test;
                }
                if ((C & 0x2) == 0)
                {
                    print_result(string.Format("{0,-4}Error:DUT does not read Bstatus!\r\n", ""));
                    return Error_sink_test;
                }
                if (((C & 0x1000) != 0x1000) && ((C & 0x800) == 0x800))
                {
                    print_result(string.Format("{0,-4}Error: DUT did not disable encrypted video after reading invalid V'!\r\n", ""));
                    return Error_sink_test;
                }
            }
            if ((C & 0x8) != 0x8)
            {
                print_result(string.Format("{0,-4}Warning:DUT does not reauthenticate!\r\n", ""));
                // Without g_WarningAsError, the warning is only printed and the method returns 0.
                if (g_WarningAsError) return Warning_sink_test;
            }
            return 0;
        }        
    }
}
