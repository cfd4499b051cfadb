using System;
using System.Diagnostics;

namespace HDCP1xBasic
{
    public partial class hdcp1xTE_core
    {
        /// <summary>
        /// Runs one sink item of a transmitter DUT (SinkFunc_Indx, 1A: TE as receiver, 1B: TE as
        /// repeater). 0 = pass, Error_skip_test = skipped, 1 = unknown index, else failed.
        /// </summary>
        public uint TE_CallSinkFunc(uint funcIndx, string excel_file_name, uint otp_num = 0, uint init_call = 1)
        {
            switch ((SinkFunc_Indx)funcIndx)
            {
                case SinkFunc_Indx.sink_1A_01: return sink_1A_01();
                case SinkFunc_Indx.sink_1A_02a: return sink_1A_02a();
                case SinkFunc_Indx.sink_1A_02b: return sink_1A_02b();
                case SinkFunc_Indx.sink_1A_02c: return sink_1A_02c();
                case SinkFunc_Indx.sink_1A_03a: return sink_1A_03a();
                case SinkFunc_Indx.sink_1A_03b: return sink_1A_03b();
                case SinkFunc_Indx.sink_1A_03c: return sink_1A_03c();
                case SinkFunc_Indx.sink_1A_04: return sink_1A_04();
                case SinkFunc_Indx.sink_1A_05: return sink_1A_05();
                case SinkFunc_Indx.sink_1A_06: return sink_1A_06();
                case SinkFunc_Indx.sink_1A_07: return sink_1A_07();
                case SinkFunc_Indx.sink_1A_07a: return sink_1A_07a();
                case SinkFunc_Indx.sink_1A_08: return sink_1A_08();
                case SinkFunc_Indx.sink_1A_09: return sink_1A_09();
                case SinkFunc_Indx.sink_1B_01a: return sink_1B_01a();
                case SinkFunc_Indx.sink_1B_01b: return sink_1B_01b();
                case SinkFunc_Indx.sink_1B_02a: return sink_1B_02a();
                case SinkFunc_Indx.sink_1B_02b: return sink_1B_02b();
                case SinkFunc_Indx.sink_1B_02c: return sink_1B_02c();
                case SinkFunc_Indx.sink_1B_03: return sink_1B_03();
                case SinkFunc_Indx.sink_1B_04a: return sink_1B_04a();
                case SinkFunc_Indx.sink_1B_04b: return sink_1B_04b();
                case SinkFunc_Indx.sink_1B_05: return sink_1B_05();
                case SinkFunc_Indx.sink_1B_06: return sink_1B_06();
                default: return 1;
            }
        }

        /// <summary>
        /// Bksv of the test SRM's revoked receiver for 1A-08; the bench build gets it with the keys.
        /// </summary>
        ulong g_Revoked_Bksv;

        /// <summary>
        /// Starts the TE sink as a plain receiver (otp_num's keys, DVI EDID with bDVI_Mode, HDCP
        /// port closed with bAccessRegDisable) and starts a fresh DDC action record.
        /// </summary>
        uint sink_begin_test(uint otp_num = 0, uint bDVI_Mode = 0, uint bAccessRegDisable = 0)
        {
            reg_repeater = 0;
            ActionInit();
            return sink_init(0, otp_num, 0, bDVI_Mode, bAccessRegDisable);
        }

        /// <summary>
        /// Runs the TE sink as a repeater with g_max_ksv downstream devices (depth up to 7) through
        /// g_authe_count authentications of the DUT and judges their timing.
        /// </summary>
        uint run_sink_repeater(string excel_file_name, uint otp_num)
        {
            sink_begin_repeater(g_max_ksv, (g_max_ksv > 7) ? 7 : g_max_ksv, 0, 0, otp_num);
            sink_monitor(g_authe_count);
            DumpAction(0x14, 0x14, 0x14, 1);
            return CheckingTiming(WriteAksvDetected_Bit, 1, g_WriteAnCount >= g_WriteAnMax, g_WriteAnCount);
        }

        /// <summary>
        /// Starts the TE sink as the repeater that sink_set_repeater loads.
        /// </summary>
        uint sink_begin_repeater(uint dev_cnt, uint depth, uint dev_exceed, uint casc_exceed, uint otp_num = 0)
        {
            sink_set_repeater(dev_cnt, depth, dev_exceed, casc_exceed);
            ActionInit();
            return sink_init(1, otp_num, 0, 0, 0);
        }

        /// <summary>
        /// Loads the emulated repeater: KSV config word (READY clear) and the first dev_cnt KSVs of
        /// g_ReceiverID_List.
        /// </summary>
        void sink_set_repeater(uint dev_cnt, uint depth, uint dev_exceed, uint casc_exceed)
        {
            reg_casc_exceed = casc_exceed;
            reg_depth = depth;
            reg_dev_exceed = dev_exceed;
            reg_dev_cnt = dev_cnt;
            reg_repeater = 1;
            reg_fifo_rdy = 0;
            FXintf.wregWrite(KsvConfAddr, (reg_casc_exceed << 27) | (reg_depth << 24) | (reg_dev_exceed << 23) | (reg_dev_cnt << 16) | (reg_repeater << 6) | (reg_fifo_rdy << 5));
            for (uint i = 0; i < dev_cnt * 5; i++)
            {
                // address and data first, then the write enable (bit 31)
                FXintf.wregWrite(KsvMemRegAddr, (i << 16) | g_ReceiverID_List[i]);
                FXintf.wregWrite(KsvMemRegAddr, (1u << 31) | (i << 16) | g_ReceiverID_List[i]);
            }
        }

        /// <summary>
        /// Shows bksv to the DUT, in the split and in the engine register layout.
        /// </summary>
        void sink_load_bksv(ulong bksv)
        {
            FXintf.wregWrite(BksvHigh4BytesAddr, (uint)(bksv >> 8));
            FXintf.wregWrite(BksvLow1byteAddr, (uint)((bksv & 0xFF) << 24));
            FXintf.wregWrite(EngineBksvLow4BytesAddr, (uint)bksv);
            FXintf.wregWrite(EngineBksvHigh1BytesAddr, (uint)(bksv >> 32));
        }

        /// <summary>
        /// Records the DUT's DDC actions until it has authenticated AuthCount times and read Ri'
        /// RipCheckCount times, or reaches g_WriteAnMax An writes, a video fault, or g_time_out ms
        /// without progress. Returns 1 as soon as the DDC offset or engine event StopEvt is read
        /// (0x100 = none), else 0. bIncorrectVp makes the emulated repeater give a wrong V'.
        /// </summary>
        uint sink_monitor(uint AuthCount, uint StopEvt = 0x100, uint bIncorrectVp = 0)
        {
            uint RxCtrl, Fifo_Read_H;
            uint previous_TE_Status = 0, previous_RipCount = 0;
            Main_StopWatch = Stopwatch.StartNew();
            while ((TE_Status & ReadRipDetected_Bit) == 0 || RipCount < RipCheckCount || g_WriteAnCount < AuthCount)
            {
                if (g_WriteAnCount >= g_WriteAnMax) break;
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
                    ParseAction(Fifo_Read_H, FXintf.wregRead(FifoDataOutLowAddr), 0, 0, bIncorrectVp);
                    if ((Fifo_Read_H >> 24) == StopEvt) return 1;
                }
                if (previous_TE_Status != TE_Status || previous_RipCount != RipCount && RipCount < RipCheckCount)
                {
                    previous_RipCount = RipCount;
                    previous_TE_Status = TE_Status;
                    Main_StopWatch.Restart();
                }
                else if (Main_StopWatch.ElapsedMilliseconds >= g_time_out)
                {
                    print_result(string.Format("{0,-4}Time out, Authentication Times[{1}]!\r\n", "", g_WriteAnCount));
                    break;
                }
            }
            return 0;
        }

        /// <summary>
        /// Verdict of the irregular tests: the DUT must not leave HDCP encryption on.
        /// </summary>
        uint sink_check_encryption_off(string reference)
        {
            DumpAction(0x14, 0x14, 3, g_WriteAnCount);
            if (DutEncEnTime > DutEncDisTime)
            {
                print_result(string.Format("{0,-4}Error: DUT video encryption is not disabled (Refer to '{1}')\r\n", "", reference));
                return Error_sink_test;
            }
            return 0;
        }

        #region 1A: TE as receiver of a transmitter DUT (also the receiver behind a repeater DUT, 3A and 3C-I)
        /// <summary>
        /// 1A-01 regular authentication. With b3CTest the TE is the receiver behind a repeater DUT:
        /// it signals sink_init_done and one more authentication ends the run. check_timing judges
        /// the first part (T103) and the Ri' reads of the third part.
        /// </summary>
        uint sink_1A_01(bool check_timing = true, uint b3BTest = 0, uint b3CTest = 0)
        {
            return sink_1A_regular(0, check_timing, b3BTest, b3CTest);
        }

        uint sink_1A_regular(uint bDVI_Mode, bool check_timing, uint b3BTest, uint b3CTest)
        {
            sink_begin_test(0, bDVI_Mode);
            if (b3BTest != 0)
            {
                sink_WregWriteBit(ext_source_inter_board_addr, sink_init_done | source_test_done | repeater_ready_bit | second_auth_done | source_require_hpd, 0);
            }
            if (b3CTest != 0)
            {
                sink_WregWriteBit(ext_source_inter_board_addr, sink_init_done, sink_init_done);
                g_WriteAnCount = g_authe_count - 1;
            }
            sink_monitor(g_authe_count);
            DumpAction(0x14, 0x14, 0x14, 1);
            set_side_rx_done();
            if (!check_timing) return 0;
            uint ret = CheckingTiming(ReadR0pDetected_Bit, 1, g_WriteAnCount >= g_WriteAnMax, g_WriteAnCount);
            if (ret == 0 && RipCount < RipCheckCount)
            {
                print_result(string.Format("{0,-4}Error: DUT does not read Ri' {1} times in the third part of authentication!\r\n", "", RipCheckCount));
                ret = Error_sink_test;
            }
            return ret;
        }

        /// <summary>
        /// Drops HPD when the DUT reaches the DDC offset or engine event HpdEvt (0x14 Aksv written,
        /// 0x09 R0' read, 0xE2 encryption on), raises it again and requires a new authentication.
        /// With bRepeater the TE is the repeater behind a repeater DUT (3C-II) with dev_cnt devices.
        /// </summary>
        uint sink_hpd_test(uint HpdEvt, uint bRepeater = 0, uint dev_cnt = 0, uint depth = 0, bool check_timing = true)
        {
            if (bRepeater != 0)
            {
                sink_begin_repeater(dev_cnt, depth, 0, 0);
                sink_WregWriteBit(ext_source_inter_board_addr, sink_init_done, sink_init_done);
            }
            else
            {
                sink_begin_test();
            }
            if (sink_monitor(g_authe_count, HpdEvt) == 0)
            {
                DumpAction(0x14, 0x14, 0x14, 1);
                print_result(string.Format("{0,-4}Error: DUT does not reach DDC event 0x{1:x2}, HPD not toggled!\r\n", "", HpdEvt));
                return Error_sink_test;
            }
            hdmi_disconnected(sink);
            print_log(">> TE has de-asserted HPD\r\n");
            if (bRepeater != 0) sink_set_repeater(dev_cnt, depth, 0, 0);
            ActionInit();
            hdmi_connected(sink, 1);
            print_log(">> TE has asserted HPD\r\n");
            sink_monitor(g_authe_count);
            DumpAction(0x14, 0x14, 0x14, 1);
            set_side_rx_done();
            if (!check_timing) return 0;
            return CheckingTiming(WriteAksvDetected_Bit, 1, g_WriteAnCount >= g_WriteAnMax, g_WriteAnCount);
        }

        /// <summary>
        /// 1A-02a/b/c: HDCP_HPD after the DUT writes Aksv; a runs only without Source_CP&amp;EDID_HPD,
        /// b and c only with it.
        /// </summary>
        uint sink_1A_02a() { return (sink_cp_edid_hpd_skip(0) != 0) ? Error_skip_test : sink_hpd_test(0x14); }
        uint sink_1A_02b() { return (sink_cp_edid_hpd_skip(1) != 0) ? Error_skip_test : sink_hpd_test(0x14); }
        uint sink_1A_02c() { return (sink_cp_edid_hpd_skip(1) != 0) ? Error_skip_test : sink_hpd_test(0x14); }
        /// <summary>
        /// 1A-03a/b/c: HDCP_HPD after the DUT starts the third part (encryption on).
        /// </summary>
        uint sink_1A_03a() { return (sink_cp_edid_hpd_skip(0) != 0) ? Error_skip_test : sink_hpd_test(0xE2); }
        uint sink_1A_03b() { return (sink_cp_edid_hpd_skip(1) != 0) ? Error_skip_test : sink_hpd_test(0xE2); }
        uint sink_1A_03c() { return (sink_cp_edid_hpd_skip(1) != 0) ? Error_skip_test : sink_hpd_test(0xE2); }

        /// <summary>
        /// 1 (and the skip message) when Cp-Edid_Hpd differs from what the item needs.
        /// </summary>
        uint sink_cp_edid_hpd_skip(uint needed)
        {
            if ((g_cp_edid_hpd != 0) == (needed != 0)) return 0;
            print_result(string.Format("{0,-4}Cp-Edid_Hpd={1}, Skip Test!\r\n", "", (g_cp_edid_hpd != 0) ? "Yes" : "No"));
            return 1;
        }

        /// <summary>
        /// Irregular first part: the TE runs as receiver (HDCP port closed with bAccessRegDisable)
        /// through g_authe_count + 1 authentication attempts; the DUT must not encrypt.
        /// </summary>
        uint sink_1A_irregular(string reference, uint bAccessRegDisable = 0)
        {
            sink_begin_test(0, 0, bAccessRegDisable);
            sink_monitor(g_authe_count + 1);
            set_side_rx_done();
            return sink_check_encryption_off(reference);
        }

        /// <summary>
        /// 1A-04 HDCP port access: the TE does not answer on the HDCP port.
        /// </summary>
        uint sink_1A_04()
        {
            return sink_1A_irregular("Ref-1A-4", 1);
        }

        /// <summary>
        /// 1A-05 Verify Bksv: the TE shows an invalid Bksv (not 20 ones), then its own again.
        /// </summary>
        uint sink_1A_05()
        {
            sink_load_bksv(0xFFFFFFFFFF);
            uint ret = sink_1A_irregular("Ref-1A-5");
            sink_load_bksv(BksvValue);
            return ret;
        }

        /// <summary>
        /// 1A-06 Verify R0': the TE returns a wrong R0'.
        /// </summary>
        uint sink_1A_06()
        {
            sink_WregWriteBit(RxCtrlRegAddr, reg_rxte_r0p_mask_bit, reg_rxte_r0p_mask_bit);
            uint ret = sink_1A_irregular("Ref-1A-6");
            sink_WregWriteBit(RxCtrlRegAddr, reg_rxte_r0p_mask_bit, 0);
            return ret;
        }

        /// <summary>
        /// 1A-07 (wrong Ri') and 1A-07a (no Ri'): after a regular authentication the TE sets
        /// FaultBits in the RX control register; the DUT must then stop encryption or
        /// authenticate again.
        /// </summary>
        uint sink_1A_07_test(uint FaultBits, string reference)
        {
            sink_begin_test();
            if (sink_monitor(g_authe_count, 0xE2) == 0)
            {
                DumpAction(0x14, 0x14, 0x14, 1);
                print_result(string.Format("{0,-4}Error: DUT does not enable HDCP encryption!\r\n", ""));
                return Error_sink_test;
            }
            uint AnCount = g_WriteAnCount;
            sink_WregWriteBit(RxCtrlRegAddr, FaultBits, FaultBits);
            sink_monitor(AnCount + 1);
            sink_WregWriteBit(RxCtrlRegAddr, FaultBits, 0);
            set_side_rx_done();
            if (g_WriteAnCount > AnCount) return sink_check_encryption_off(reference);
            DumpAction(0x14, 0x14, 0x14, 1);
            print_result(string.Format("{0,-4}Error: DUT does not authenticate again after the Ri' fault (Refer to '{1}')\r\n", "", reference));
            return Error_sink_test;
        }

        uint sink_1A_07()
        {
            return sink_1A_07_test(reg_rxte_r0p_mask_bit, "Ref-1A-7");
        }

        uint sink_1A_07a()
        {
            return sink_1A_07_test(reg_rxte_hdcp_port_dis_bit | reg_ddc_event_capture_all, "Ref-1A-7");
        }

        /// <summary>
        /// 1A-08 SRM: the TE shows the Bksv revoked by the test SRM loaded in the DUT.
        /// </summary>
        uint sink_1A_08()
        {
            sink_load_bksv(g_Revoked_Bksv);
            uint ret = sink_1A_irregular("Ref-1A-8");
            sink_load_bksv(BksvValue);
            return ret;
        }

        /// <summary>
        /// 1A-09 regular authentication with a DVI receiver (DVI EDID).
        /// </summary>
        uint sink_1A_09()
        {
            return sink_1A_regular(1, true, 0, 0);
        }
        #endregion

        #region 3C-II: TE as repeater behind a repeater DUT
        /// <summary>
        /// 3C-II-01: regular downstream repeater with g_max_ksv - 1 devices, so that the DUT
        /// itself stays within g_max_ksv.
        /// </summary>
        uint sink_3C_II_01_test()
        {
            return sink_1B_01(g_max_ksv - 1, (g_max_ksv - 1) > 6 ? 6 : g_max_ksv - 1, false, 0, 1);
        }

        /// <summary>
        /// 3C-II-02: HDCP_HPD after the DUT writes Aksv.
        /// </summary>
        uint sink_3C_II_02_test()
        {
            return sink_hpd_test(0x14, 1, g_max_ksv - 1, (g_max_ksv - 1) > 6 ? 6 : g_max_ksv - 1);
        }

        /// <summary>
        /// 3C-II-03: HDCP_HPD after the DUT reads R0'.
        /// </summary>
        uint sink_3C_II_03_test()
        {
            return sink_hpd_test(0x09, 1, g_max_ksv - 1, (g_max_ksv - 1) > 6 ? 6 : g_max_ksv - 1);
        }

        /// <summary>
        /// 3C-II-04: HDCP_HPD after the DUT starts the third part.
        /// </summary>
        uint sink_3C_II_04_test(uint dev_cnt, uint depth, bool check_timing)
        {
            return sink_hpd_test(0xE2, 1, dev_cnt, depth, check_timing);
        }

        /// <summary>
        /// 3C-II-05 to -09: downstream repeater with the given topology, MAX_DEVS_EXCEEDED /
        /// MAX_CASCADE_EXCEEDED flags and (bad_vp) a wrong V'; recording stops at the DDC offset
        /// stop_ddc_addr. The upstream source judges the DUT.
        /// </summary>
        uint sink_3C_II_05_test(uint dev_cnt, uint depth, bool check_timing, bool b3CTest, uint max_devs_exceeded, uint max_cascade_exceeded, bool bad_vp, uint stop_ddc_addr)
        {
            sink_begin_repeater(dev_cnt, depth, max_devs_exceeded, max_cascade_exceeded);
            if (b3CTest)
            {
                sink_WregWriteBit(ext_source_inter_board_addr, sink_init_done, sink_init_done);
                g_WriteAnCount = g_authe_count - 1;
            }
            sink_monitor(g_authe_count, stop_ddc_addr, bad_vp ? 1u : 0);
            DumpAction(0x14, 0x14, 0x14, 1);
            set_side_rx_done();
            if (!check_timing) return 0;
            return CheckingTiming(WriteAksvDetected_Bit, 1, g_WriteAnCount >= g_WriteAnMax, g_WriteAnCount);
        }
        #endregion
    }
}
