using System;
using System.Windows;
using System.Diagnostics;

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

        //test2C
        uint source_CompareR0(ulong An, ulong Km, uint bRepeater = 0, uint bShortRead = 1, uint b128FrameRead = 1)
        {
            uint status = 0;
            uint RegVal = 0;
            ulong R0 = 0, R0_cal = 0, M0 = 0;
            uint R0_HW = 0;

            status = FXintf.ReadRipInit(bShortRead);
            if (status != 0)
            {
                print_result(String.Format("{0,-4}Error[Read R0']: {1} R0' failed! (Refer to 'Ref-2C-9')\r\n", "", (bShortRead != 0 ? "Short Read" : "Combined Read")));
                return Error_source_test;
            }

            while (Sub_StopWatch.ElapsedMilliseconds <= 99) wait_ms(source, 1);

            status = FXintf.ReadRipDDCStart(bShortRead);
            if (status != 0)
            {
                print_result(String.Format("{0,-4}Error[Read R0']: {1} R0' failed! (Refer to 'Ref-2C-9')\r\n", "", (bShortRead != 0 ? "Short Read" : "Combined Read")));
                return Error_source_test;
            }
            // This reports the time since the previous timed step, then restarts the clock so the
            // next printed interval starts here.
            int timenow = (int)Main_StopWatch.ElapsedMilliseconds;
            Main_StopWatch.Restart();
            // Sub_StopWatch is stopped here, so a later caller of this method must restart it
            // first.
            Sub_StopWatch.Stop();

            status = FXintf.ReadRipFromFiFo(ref R0_HW);
            if (status != 0)
            {
                print_result(String.Format("{0,-4}Error[Read R0']: {1} R0' failed! (Refer to 'Ref-2C-9')\r\n", "", (bShortRead != 0 ? "Short Read" : "Combined Read")));
                return Error_source_test;
            }


            // In 128-frame mode R0 comes from the low 16 bits of 0x80d, and bit 16 must be set to
            // show the value is ready. Otherwise R0 is computed in software from Km, An and the
            // repeater flag.
            if (b128FrameRead == 1)
            {
                RegVal = FXintf.wregRead(0x80d);
                if ((RegVal & 0x10000) == 0)
                {
                    print_result(String.Format("{0,-4}Error: R0 Ready Bit is not set!\r\n", ""));
                    return Error_source_test;
                }

                R0_cal = RegVal & 0xffff;
            }
            else
            {
                status = FXintf.HDCPAuthenticationCal(Km, bRepeater, An, ref R0, ref R0_cal, ref M0);
            }

            // On the 128-frame path status still holds the FIFO read result, which is 0 here, so
            // this check only fails on the software path.
            if (status != 0)
            {
                print_result(String.Format("{0,-4}Error[Cal R0]: HDCPAuthenticationCal failed!\r\n", ""));
                return Error_source_test;
            }


            if (R0_cal == R0_HW)
            {
                print_result(String.Format("{0:d3} [{1,-4}ms]  R0: 0x{2:x4}  R0': 0x{3:x4}  PASS {4}\r\n", Cmd_Count++, timenow, R0_cal, R0_HW, ""));
            }
            else
            {
                print_result(String.Format("{0,-4}Error[S103]: R0: 0x{1:x}  R0': 0x{2:x}  FAIL (Refer to 'Ref-2C-8')\r\n", "", R0_cal, R0_HW));
                return Error_source_test;
            }

            return 0;
        }


        /// <summary>
        /// Only the M0 output is used. The short-read and 128-frame parameters have no effect.
        /// </summary>
        uint calculate_M0(ulong An, ulong Km, ref ulong M0, uint bRepeater = 1, uint bShortRead = 1, uint b128FrameRead = 1)
        {
            uint status = 0;
            ulong R0 = 0;
            ulong R0_cal = 0;




            status = FXintf.HDCPAuthenticationCal(Km, bRepeater, An, ref R0, ref R0_cal, ref M0);

            if (status != 0)
            {

                return status;
            }

            return 0;
        }


        public uint RiCheck(uint bShortRead = 1)
        {
            uint status = 0;
            uint R1 = 0;
            uint R1_new = 0;
            uint R1_HW = 0;

            do
            {
                status = FXintf.wregRead(0x80d);
            } while ((status & 0x10000) == 0);

            R1_new = status & 0x10000;

            // Ri' is read again whenever the 0x80d value, with bit 16 masked off, changes across
            // the read. The loop ends only when one read of Ri' falls wholly between two equal
            // register values, so the compared pair never straddles an update.
            do
            {
                R1 = R1_new;
                FXintf.ReadRip(ref R1_HW, bShortRead);

                //Read status again due to no Ri_done interrupt
                do
                {
                    status = FXintf.wregRead(0x80d);
                } while ((status & 0x10000) == 0);

                R1_new = status & 0xfffeffff;
            } while (R1 != R1_new);

            int timenow = (int)Main_StopWatch.ElapsedMilliseconds;
            Main_StopWatch.Restart();

            print_result(String.Format("{0:d3} [{1,-4}ms]  Ri: 0x{2:x4}  Ri': 0x{3:x4}  ", Cmd_Count++, timenow, R1, R1_HW));
            if (R1 == R1_HW) print_result("PASS\r\n"); else print_result("FAIL\r\n");

            // Returns 0 on a match and 1 otherwise. Every caller treats any nonzero value as a
            // failed link check.
            return (R1 == R1_HW ? 0u : 1u);
        }

        uint source_2s_CompareRi(uint bShortRead = 1, uint compareTimes = 5)
        {
            uint status = 0;

            print_log(String.Format("{0,-4}The third part of authentication has started\r\n", ""));
            for (int i = 0; i < compareTimes; i++)
            {
                // There are 2 s between checks, so the default 5 checks take about 10 s plus read
                // time.
                wait_ms(source, 2000);
                status = RiCheck(bShortRead);
                if (status != 0) return Error_source_test;
            }
            return status;
        }




#endif
        uint source_WregWriteBit(uint RegAddr, uint RegBitMask, uint RegVal, uint reTryTimes = 3)
        {
            uint regVal = FXintf.wregRead(RegAddr);
            // The mask is checked before the post-decrement, so a register that already matches is
            // never written. With reTryTimes = 3 there are at most 3 writes. Bits outside the mask
            // keep their value from the latest read.
            while ((regVal & RegBitMask) != (RegVal & RegBitMask) && reTryTimes-- != 0)
            {
                FXintf.wregWrite(RegAddr, (regVal & (~RegBitMask)) | (RegVal & RegBitMask));
                regVal = FXintf.wregRead(RegAddr);
            }

            // The caller gets Error_source_test if the masked bits still differ after the retries.
            if ((regVal & RegBitMask) != (RegVal & RegBitMask))
            {
                print_result(String.Format("{0,-4}Write Reg[0x{1:x}] Mask[0x{2:x}] Val[0x{3:x}] Error\r\n", "", RegAddr, RegBitMask, RegVal & RegBitMask));
                return Error_source_test;
            }
            return 0;
        }
#if !HDCP2X




        uint source_128Frame_CompareRi(uint bShortRead = 1, uint compareTimes = 5, uint bReadPjp = 0)
        {
            uint status = 0;
            uint R1 = 0;
            uint RegVal;
            uint R1_HW = 0;



            RegVal = FXintf.wregRead(0x800);
            print_log(String.Format("The Third Part of Authentication\r\n", ""));

            RegVal = FXintf.wregRead(0x806);
            // Bits 0x70f of 0x806 are cleared first, and bit 0x2 is set again only for the
            // non-short read.
            RegVal &= ~(uint)(0x70f);
            if (bShortRead == 0)
                RegVal |= 0x2;

            FXintf.wregWrite(0x806, RegVal);

            if (bReadPjp != 0)
            {


                FXintf.wregWrite(0x827, 0x80);

                
                source_WregWriteBit(0x828, 0x100000, 0x100000);
                source_WregWriteBit(0x828, 0x080000, 0x080000);	//To Clear ready bit
                source_WregWriteBit(0x828, 0x080000, 0x00000);	//To Clear DDC FIFO
            }

            // Each pair sets a bit and then clears it, so the hardware sees a one-shot pulse.
            source_WregWriteBit(0x800, 0x800, 0x800);	//clear done bit in VDMP
            source_WregWriteBit(0x800, 0x800, 0);
            source_WregWriteBit(0x800, 0x400, 0x400);	//Enable RI Read
            source_WregWriteBit(0x800, 0x400, 0);

            // 0x200 is cleared before it is set so encryption gets a fresh off-to-on change even
            // if it was already on.
            source_WregWriteBit(0x800, 0x200, 0);
            source_WregWriteBit(0x800, 0x200, 0x200);	

            // i only advances when bit 0x2000 of 0x800 is clear. The loop polls with no delay and
            // no time limit.
            for (int i = 0; i < compareTimes; )
            {
                R1 = FXintf.wregRead(0x800);

                if (bReadPjp != 0)
                {
                    R1_HW = FXintf.wregRead(0x828);
                    if ((R1_HW & 0x10000) == 0)
                    {
                        source_WregWriteBit(0x828, 0x40000, 0);
                        source_WregWriteBit(0x828, 0x40000, 0x40000);

                        R1_HW = FXintf.wregRead(0x828);
                        // Pj passes when bits 15..8 equal bits 7..0. For example 0x3A3A passes and
                        // 0x3A3B fails.
                        status = ((((R1_HW >> 8) & 0xff) == (R1_HW & 0xff)) ? 0u : 1u);

                        int timenow = (int)Main_StopWatch.ElapsedMilliseconds;
                        Main_StopWatch.Restart();

                        print_result(String.Format("{0:d3} [{1,-4}ms]  Pj: 0x{2:x2}  Pj': 0x{3:x2} ", Cmd_Count++, timenow, (R1_HW >> 8) & 0xff, R1_HW & 0xff));
                        if (status == 0)
                        {
                            print_result("PASS\r\n");

                        }
                        else
                        {
                            // On failure, encryption bit 0x200 and bit 0x100000 of 0x828 are
                            // cleared before returning, so a failed run does not leave encryption
                            // on.
                            R1 = FXintf.wregRead(0x800);
                            R1 &= ~(uint)(0x200);
                            source_WregWriteBit(0x828, 0x100000, 0);
                            FXintf.wregWrite(0x800, R1);

                            print_result("FAIL\r\n");
                            return status;
                        }
                    }
                }

                if ((R1 & 0x2000) == 0)
                {
                    i++;
                    source_WregWriteBit(0x800, 0x1000, 0);
                    source_WregWriteBit(0x800, 0x1000, 0x1000);
                    R1_HW = FXintf.wregRead(0x80f);
                    // Ri passes when the upper 16 bits equal the lower 16. For example 0x12341234
                    // passes.
                    status = ((R1_HW >> 16) == (R1_HW & 0xffff) ? 0u : 1u);


                    int timenow = (int)Main_StopWatch.ElapsedMilliseconds;
                    Main_StopWatch.Restart();

                    print_result(String.Format("{0:d3} [{1,-4}ms]  Ri: 0x{2:x4}  Ri': 0x{3:x4}  ", Cmd_Count++, timenow, R1_HW >> 16, R1_HW & 0xffff));
                    if (status == 0)
                    {
                        print_result("PASS\r\n");
                    }
                    else
                    {
                        R1 = FXintf.wregRead(0x800);
                        R1 &= ~(uint)(0x200);	//Disable encryption
                        source_WregWriteBit(0x828, 0x100000, 0);
                        FXintf.wregWrite(0x800, R1);

                        print_result("FAIL\r\n");

                        return status;
                    }
                }
            }

            // The normal exit also turns encryption off, so every return from this method leaves
            // 0x200 clear.
            R1 = FXintf.wregRead(0x800);
            R1 &= ~(uint)(0x200);	//Disable encryption
            FXintf.wregWrite(0x800, R1);
            source_WregWriteBit(0x828, 0x100000, 0);
            return status;
        }

        uint source_normal(uint bRepeater = 1, uint bHDMIMode = 1)
        {
            uint status;

            status = ftn_wait_sink_ready();
            if (status != 0) return status;

            wait_ms(source, (int)g_test_wait_time);

            byte bCaps = 0;
            ulong BKSV = 0;
            ulong Km = 0;
            uint bstatus = 0;
            int KSV_Count = 0;

            double time_count = 0;


            // The DDC transfer is aborted and its FIFO cleared so no leftover bytes reach the
            // first Bcaps read.
            FXintf.ddc_abort();
            FXintf.clear_ddc_fifo();

            test_purpose_variable_init();

            Sub_RepStopWatch = Stopwatch.StartNew();
            while (true)
            {
                vpg_disable(bHDMIMode);
                hdcp_disable(source);

                wait_ms(source, 500);

                //CHECK HDMI PLUG-IN
                status = Connect("rx", source, g_time_out);
                if (status != 0)
                {
                    print_result(String.Format("{0,-4}: HDMI not connected!\r\n", ""));
                    return status;
                }

                if (check_side_rx_done() != 0)
                {
                    print_log(String.Format("{0,-4}External Rx done flag asserted\n", ""));
                    return 0;
                }

                string vid_info = "NOPE";
                // Any other g_VPG_EN value passes "NOPE" to pll_set and vpg_set.
                if (g_VPG_EN == 1) vid_info = "480p"; else if (g_VPG_EN == 2) vid_info = "720p"; else if (g_VPG_EN == 3) vid_info = "1080p"; else if (g_VPG_EN == 4) vid_info = "576p50";
                pll_set(vid_info);
                vpg_set(vid_info, bHDMIMode);
                wait_ms(source, 1000);


                print_log(String.Format("{0,-4}>>  TE has started the output of TMDS\r\n", ""));
                print_log("\r\nFirst Part of Authentication\r\n");

                status = source_ReadBCaps(ref bCaps, bRepeater, g_sink_1_1_feature_supported,1,1,1,0);
                // This runs before the status check, so the repeater flag always follows bit 0x40
                // of the Bcaps just read and replaces the caller's value.
                bRepeater = (bCaps & BCAPS_REPEATER_MASK) == 0 ? 0u : 1u;

                // Any failure in the first part jumps back to the top of the outer loop, which
                // disables video and HDCP and starts over. There is no retry limit. The loop ends
                // only on a lost connection, the receiver's done flag, or the timers in the Ri
                // loop.
                if (status != 0) continue;

                status = source_ReadBksv(ref BKSV, 1, 0);
                if (status != 0) continue;


                if (g_rand_gen != 0)
                    new Random().NextBytes(TxAn);

                // TxAn[0] is the least significant byte of An. For example {0x01,0,0,0,0,0,0,0x80}
                // gives 0x8000000000000001. TxAn must hold at least 8 bytes.
                An = ((ulong)TxAn[7] << 56) + ((ulong)TxAn[6] << 48) + ((ulong)TxAn[5] << 40) + ((ulong)TxAn[4] << 32) +
                     ((ulong)TxAn[3] << 24) + ((ulong)TxAn[2] << 16) + ((ulong)TxAn[1] << 8) + ((ulong)TxAn[0]);
                status = source_WriteAn(An, 1);
                if (status != 0) continue;

                status = source_WriteAksv();
                if (status != 0) continue;



                status = source_HdcpEng_Start(An,BKSV, TxKey, ref Km, bRepeater);
                if (status != 0) continue;

                status = source_CompareR0(An, Km, bRepeater);
                if (status != 0) continue;

                hdcp_enable(source);

               
                    if ((bCaps & BCAPS_REPEATER_MASK) != 0)
                    {

                        Sub_RepStopWatch.Restart();
                        while (true)
                        {
                            // The repeater has 5 s to report its KSV list ready. Otherwise status
                            // 1 restarts authentication.
                            if (Sub_RepStopWatch.ElapsedMilliseconds > 5000)
                            {
                                status = 1;
                                print_result(String.Format("{0,-4}: Checking Bcaps timeout!\r\n", ""));
                                break;
                            }
                            status = source_ReadBCaps(ref bCaps, bRepeater, g_sink_1_1_feature_supported,1,1,1,0);

                            if (status != 0) break;
                            status = source_ReadBStatus(ref bstatus, 1);
                            if (status != 0)
                            {
                                break;
                            }
   

                            if ((bCaps & BCAPS_READY_MASK) != 0)
                            {

                                // The device count is the low 7 bits of bstatus, so 0..127, and
                                // the list buffer is at most 635 bytes.
                                KSV_Count = (int)(bstatus & 0x7f);

                                // With a zero count no list or V' is read. The cascade and 0x80
                                // checks below still run, then polling repeats until the 5 s
                                // limit.
                                if (KSV_Count != 0)
                                {
                                    byte[] repKSVlist = new byte[KSV_Count * 5];
                                    status = source_ReadRepeaterKSV(ref repKSVlist, (uint)KSV_Count, 1);
                                    if (status != 0) break;

                                    byte[] VpFromSink = new byte[20];
                                    status = source_ReadVp(ref VpFromSink);
                                    if (status != 0) break;

                                    ulong R1 = 0;
                                    ulong R0 = 0;
                                    ulong M0 = 0;
                                    // Only M0 is used from this call, as the tail of the SHA-1
                                    // input. Its return status is not checked.
                                    FXintf.HDCPAuthenticationCal(Km, bRepeater, An, ref R1, ref R0, ref M0);

                                    byte[] V = new byte[20];

                                    // The SHA-1 input is the KSV list at 5 bytes per device, then
                                    // two bstatus bytes (low byte first), then eight M0 bytes
                                    // (least significant first). For KSV_Count = 3 that is 15 + 2
                                    // + 8 = 25 bytes.
                                    byte[] tmp = new byte[KSV_Count * 5 + 2 + 8];
                                    int i;
                                    for (i = 0; i < KSV_Count * 5; i++) tmp[i] = repKSVlist[i];
                                    tmp[i++] = (byte)(bstatus & (0xff));
                                    tmp[i++] = (byte)(bstatus >> 8);
                                    for (int j = 0; j < 8; j++)
                                    {
                                        tmp[i + j] = (byte)((M0) & 0xff);
                                        M0 >>= 8;
                                    }

                                    FXintf.Sha1Cal(tmp, (uint)(KSV_Count * 5 + 2 + 8), ref V);

                                    
                                    //Revert Endian
                                    for (i = 0; i < 5; i++)
                                    {
                                        // Two swaps (0↔3, 1↔2) reverse each 4-byte word of the
                                        // 20-byte digest, so bytes a,b,c,d become d,c,b,a before
                                        // the compare with the sink's V'.
                                        for (int j = 0; j < 2; j++)
                                        {
                                            byte temp = V[(4 * i) + j];
                                            V[(4 * i) + j] = V[(4 * i) + 3 - j];
                                            V[(4 * i) + 3 - j] = temp;
                                        }
                                    }

                                    status = FXintf.array_diff(VpFromSink, 20, V, 20);

                                    // V' is compared only once. The result of array_diff becomes
                                    // status, and a nonzero status restarts the whole
                                    // authentication.
                                    break;

                                }

                            }

                            if ((bstatus & 0x800) != 0)
                            {
                                hdcp_disable(source);

                                print_result("max_cascade_exceeded is set!\r\n");

                                status = 1;
                                break;
                            }

                            if ((bstatus & 0x80) != 0)
                            {
                                hdcp_disable(source);

                                status = 1;
                                break;
                            }
                            if (check_side_rx_done() != 0)
                            {
                                print_log(String.Format("{0,-4}External Rx done flag asserted\n", ""));
                                return 0;
                            }


                        }
                        if (status != 0) continue;

                    }

                    while (true)
                    {
                        time_count = get_time_ms(source,REAL_TIME_ADDR);

                        uint ri_check_cnt = 0;

                        // Ri is checked about every 101 loop passes while the cable stays
                        // connected. A disconnect or a failed Ri check drops to the break below,
                        // and the outer loop then re-authenticates.
                        while (check_hdmi_connected(source) == 1)
                        {
                            // After 20 s of clean link checks the run is treated as finished (see
                            // the returns below).
                            if ((get_time_ms(source, REAL_TIME_ADDR) - time_count) > 20000)
                            {
                                status = Error_time_check;
                                break;
                            }

                            if ((g_mode == "source") && (check_side_rx_done() != 0))
                            {

                                print_log(String.Format("{0,-4}External Rx done flag asserted\n", ""));
                                status = Error_rx_done_flag;
                                break;

                            }
                            if (ri_check_cnt > 100)
                            {
                                status = RiCheck(1);
                                ri_check_cnt = 0;
                                if (status != 0)
                                {
                                    break;
                                }

                            }
                            ri_check_cnt ++;
                        }

                        // A done flag from the receiver side and the 20 s limit both count as a
                        // normal end and return 0.
                        if (status == Error_rx_done_flag) return 0;
                        if (status == Error_time_check) return 0;
                        break;
                    }
                
            }

        }


        uint source_2C_01_test(uint Sink11Features_Support = 0, uint bShortRead = 0, uint b128FrameRead = 1,
                               uint bWriteAinfo = 0, uint bRepeater = 0, uint RiCompareTimes = 5)
        {
            uint status = 0;
            byte bCaps = 0;
            ulong BKSV = 0;
            ulong Km = 0;

            print_log("\r\n");

            status = source_BeforeAuth();
            if (status != 0) return status;

            print_log("\r\nFirst Part of Authentication\r\n");

            status = source_ReadBCaps(ref bCaps,0,Sink11Features_Support);

            if (status != 0) return status;

            status = source_ReadBksv(ref BKSV);
            if (status != 0) return status;

            g_BKSV = BKSV;
            if (bWriteAinfo != 0)
            {
                byte Ainfo = 0x2;
                status = source_WriteAinfo(Ainfo);
                if (status != 0) return status;
            }

            if (g_rand_gen != 0)
                new Random().NextBytes(TxAn);

            An = (((ulong)TxAn[7] << 56) + ((ulong)TxAn[6] << 48) + ((ulong)TxAn[5] << 40) + ((ulong)TxAn[4] << 32) +
                    ((ulong)TxAn[3] << 24) + ((ulong)TxAn[2] << 16) + ((ulong)TxAn[1] << 8) + ((ulong)TxAn[0]));
            status = source_WriteAn(An);
            if (status != 0) return status;

            status = source_WriteAksv();
            if (status != 0) return status;

            status = source_HdcpEng_Start(An, BKSV, TxKey, ref Km);
            if (status != 0) return status;

            status = source_CompareR0(An, Km, bRepeater, bShortRead, b128FrameRead);
            if (status != 0) return status;

            hdcp_enable(source);

            print_log("\r\n");
            if (b128FrameRead != 0)
                status = source_128Frame_CompareRi(bShortRead, RiCompareTimes, bWriteAinfo & Sink11Features_Support);
            else
                status = source_2s_CompareRi(bShortRead, RiCompareTimes);

            return status;
        }


        uint source_2C_01a_test(uint Sink11Features_Support = 0, uint bShortRead = 0, uint b128FrameRead = 1)
        {
            // 2C-01a runs only without 1.1 features and without short read. The other cases return
            // Error_skip_test.
            if (Sink11Features_Support != 0 || bShortRead != 0)
            {
                print_result(String.Format("{0,-4}Sink 1.1Features_Supported={1}, Short-read={2}, Skip Test!\r\n",
                                          "", (Sink11Features_Support != 0 ? "Yes" : "No"), (bShortRead != 0 ? "Yes" : "No")));
                return Error_skip_test;
            }
            return source_2C_01_test(Sink11Features_Support, bShortRead, b128FrameRead);
        }


        /// <summary>
        /// 2C-01b needs short read and no 1.1 features.
        /// </summary>
        uint source_2C_01b_test(uint Sink11Features_Support = 0, uint bShortRead = 1, uint b128FrameRead = 1)
        {
            if (Sink11Features_Support != 0 || bShortRead == 0)
            {
                print_result(String.Format("{0,-4}Sink 1.1Features_Supported={1}, Short-read={2}, Skip Test!\r\n",
                                          "", (Sink11Features_Support != 0 ? "Yes" : "No"), (bShortRead != 0 ? "Yes" : "No")));
                return Error_skip_test;
            }
            return source_2C_01_test(Sink11Features_Support, bShortRead, b128FrameRead);
        }

        /// <summary>
        /// 2C-01c needs 1.1 features and no short read.
        /// </summary>
        uint source_2C_01c_test(uint Sink11Features_Support = 1, uint bShortRead = 0, uint b128FrameRead = 1)
        {
            if (Sink11Features_Support == 0 || bShortRead != 0)
            {
                print_result(String.Format("{0,-4}Sink 1.1Features_Supported={1}, Short-read={2}, Skip Test!\r\n",
                                          "", (Sink11Features_Support != 0 ? "Yes" : "No"), (bShortRead != 0 ? "Yes" : "No")));
                return Error_skip_test;
            }
            return source_2C_01_test(Sink11Features_Support, bShortRead, b128FrameRead);

        }

        /// <summary>
        /// 2C-01d needs both 1.1 features and short read.
        /// </summary>
        uint source_2C_01d_test(uint Sink11Features_Support = 1, uint bShortRead = 1, uint b128FrameRead = 1)
        {
            if (Sink11Features_Support == 0 || bShortRead == 0)
            {
                print_result(String.Format("{0,-4}Sink 1.1Features_Supported={1}, Short-read={2}, Skip Test!\r\n",
                                          "", (Sink11Features_Support != 0 ? "Yes" : "No"), (bShortRead != 0 ? "Yes" : "No")));
                return Error_skip_test;
            }
            return source_2C_01_test(Sink11Features_Support, bShortRead, b128FrameRead);
        }

        uint source_2C_01e_test(uint Sink11Features_Support = 1, uint bShortRead = 0, uint b128FrameRead = 1)
        {
            if (Sink11Features_Support == 0 || bShortRead != 0)
            {
                print_result(String.Format("{0,-4}Sink 1.1Features_Supported={1}, Short-read={2}, Skip Test!\r\n",
                                          "", (Sink11Features_Support != 0 ? "Yes" : "No"), (bShortRead != 0 ? "Yes" : "No")));
                return Error_skip_test;
            }
            // Passing bWriteAinfo = 1 writes Ainfo and, with 1.1 features, turns on the Pj checks.
            return source_2C_01_test(Sink11Features_Support, bShortRead, b128FrameRead, 1);

        }

        uint source_2C_01f_test(uint Sink11Features_Support = 1, uint bShortRead = 1, uint b128FrameRead = 1)
        {
            if (Sink11Features_Support == 0 || bShortRead == 0)
            {
                print_result(String.Format("{0,-4}Sink 1.1Features_Supported={1}, Short-read={2}, Skip Test!\r\n",
                                          "", (Sink11Features_Support != 0 ? "Yes" : "No"), (bShortRead != 0 ? "Yes" : "No")));
                return Error_skip_test;
            }
            // Same as 2C-01e but with short read.
            return source_2C_01_test(Sink11Features_Support, bShortRead, b128FrameRead, 1);
        }



        uint source_2C_02_test(uint Sink11Features_Support = 0, uint bShortRead = 0, uint b128FrameRead = 1)
        {
            uint status = 0;
            byte bCaps = 0;
            ulong BKSV = 0;
            ulong Km = 0;

            print_log("\r\n");

            status = source_BeforeAuth();
            if (status != 0) return status;

            print_log("\r\n");

            status = source_ReadBCaps(ref bCaps, 0, Sink11Features_Support);
            if (status != 0) return status;

            status = source_ReadBksv(ref BKSV);
            if (status != 0) return status;

            if (g_rand_gen != 0)
                new Random().NextBytes(TxAn);

            An = (((ulong)TxAn[7] << 56) + ((ulong)TxAn[6] << 48) + ((ulong)TxAn[5] << 40) + ((ulong)TxAn[4] << 32) +
                    ((ulong)TxAn[3] << 24) + ((ulong)TxAn[2] << 16) + ((ulong)TxAn[1] << 8) + ((ulong)TxAn[0]));
            status = source_WriteAn(An);
            if (status != 0) return status;

            status = source_WriteAksv();
            if (status != 0) return status;

            // After 240 ms a new Bcaps, Bksv, An and Aksv exchange starts again, so the
            // authentication is restarted before the first one is complete.
            wait_ms(source, 240);

            status = source_ReadBCaps(ref bCaps, 0, Sink11Features_Support);
            if (status != 0) return status;

            status = source_ReadBksv(ref BKSV);
            if (status != 0) return status;

            if (g_rand_gen != 0)
                new Random().NextBytes(TxAn);

            An = (((ulong)TxAn[7] << 56) + ((ulong)TxAn[6] << 48) + ((ulong)TxAn[5] << 40) + ((ulong)TxAn[4] << 32) +
                    ((ulong)TxAn[3] << 24) + ((ulong)TxAn[2] << 16) + ((ulong)TxAn[1] << 8) + ((ulong)TxAn[0]));
            status = source_WriteAn(An);
            if (status != 0) return status;

            status = source_WriteAksv();
            if (status != 0) return status;

            status = source_HdcpEng_Start(An, BKSV,TxKey, ref Km);
            if (status != 0) return status;

            status = source_CompareR0(An, Km, 0, bShortRead, b128FrameRead);
            if (status != 0) return status;

            hdcp_enable(source);

            print_log("\r\n");
            if (b128FrameRead != 0)
                status = source_128Frame_CompareRi(bShortRead, 5);
            else
                status = source_2s_CompareRi(bShortRead, 5);

            return status;
        }




        uint source_2C_03_test(uint Sink11Features_Support = 0, uint bShortRead = 0, uint b128FrameRead = 1)
        {
            uint status;
            byte bCaps = 0;

            //******************** First ********************
            g_BKSV = 0;
            // The first pass does a single Ri compare. g_BKSV was set to 0 before it so the check
            // below only matches a Bksv read in this run.
            status = source_2C_01_test(Sink11Features_Support, bShortRead, b128FrameRead, 0, 0, 1);
            if (status != 0) return status;

            print_log("\r\n");

            uint bksv_rd=0;
            // For this one Bksv value, bit 12 of 0x723 is cleared during the pause and set again
            // after hdcp_disable.
            if (g_BKSV == 0x69326DE6C4)
            {
                bksv_rd=FXintf.wregRead(0x723);
                FXintf.wregWrite(0x723, bksv_rd&(~ (uint)(1<<12)));
            }
            wait_ms(source, 200);

            //******************** Second ********************	
            ulong BKSV = 0;
            ulong Km = 0;
            
            if (g_rand_gen != 0)
                new Random().NextBytes(TxAn);

            An = (((ulong)TxAn[7] << 56) + ((ulong)TxAn[6] << 48) + ((ulong)TxAn[5] << 40) + ((ulong)TxAn[4] << 32) +
                    ((ulong)TxAn[3] << 24) + ((ulong)TxAn[2] << 16) + ((ulong)TxAn[1] << 8) + ((ulong)TxAn[0]));

            // An is built before HDCP is disabled, and the same value is written after the Bksv read.
            Sub_RepStopWatch = Stopwatch.StartNew();

            status = hdcp_disable(source);

            if (g_BKSV == 0x69326DE6C4)
            {
                bksv_rd = FXintf.wregRead(0x723);
                FXintf.wregWrite(0x723, bksv_rd | (uint)(1 << 12));
            }


            // The status check comes after the 0x723 restore, so the bit is set back even when
            // hdcp_disable fails.
            if (status != 0) return status;

            wait_ms(source, 2000);
            
            status = source_ReadBCaps(ref bCaps, 0, Sink11Features_Support);
            if (status != 0) return status;

            status = source_ReadBksv(ref BKSV);
            if (status != 0) return status;

           
            status = source_WriteAn(An);
            if (status != 0) return status;

            status = source_WriteAksv();
            if (status != 0) return status;

            status = source_HdcpEng_Start(An, BKSV,TxKey, ref Km);
            if (status != 0) return status;

            status = source_CompareR0(An, Km, 0, bShortRead, b128FrameRead);
            if (status != 0) return status;

            hdcp_enable(source);

            print_log("\r\n");
            if (b128FrameRead != 0)
                status = source_128Frame_CompareRi(bShortRead, 5);
            else
                status = source_2s_CompareRi(bShortRead, 5);

            return status;
        }

        uint source_2C_04_test(uint Enc_Position, uint Sink11Features_Support, uint bShortRead, uint b128FrameRead)
        {

            // This case is skipped for MHL devices.
            if (g_DEVICE == "MHL")
            {
                return Error_skip_test;
            }

            uint status = 0;
            

            print_log("\r\n");
            status = source_BeforeAuth(0);
            if (status != 0) return status;


            uint an_v = 2;
            uint an_r = 2;
            uint ksv_v = 9;
            uint ksv_r = 8;



            // hw is the total line length in pixels. The positions below use integer division. For
            // example, with position 1, non-V27 mode, vs = 5 and hw = 1650: an_v = 5*1650/2 + 2 =
            // 4127 and ksv_v = 4127 + 8 - 1 = 4134.
            uint hw = ha + hfp + hs + hbp;
            if (Enc_Position == 0)
            {
                an_v = 2;
                ksv_v = 9;
            }
            else if (Enc_Position == 1)
            {
                if (g_DVI_EnPOS_V27_Mode == 1)
                {
                    an_v = (vs + vbp) * hw / 2 + an_r;
                    ksv_v = an_v + ksv_r - 1;
                }
                else
                {
                    an_v = vs * hw / 2 + an_r;
                    ksv_v = an_v + ksv_r - 1;
                }
            }
            else if (Enc_Position == 2)
            {
                if (g_DVI_EnPOS_V27_Mode == 1)
                {
                    // Position 2 places the Aksv end near the end of the vertical sync span. For
                    // example, with vs = 5 and hw = 1650 in non-V27 mode: ksv_v = 8250 - 129 + 2 =
                    // 8123 and an_v = 8116.
                    ksv_v = (vs + vbp) * hw - 128 - 1 + an_r;
                    an_v = ksv_v - ksv_r + 1;

                }
                else
                {
                    ksv_v = vs * hw - 128 - 1 + an_r;
                    an_v = ksv_v - ksv_r + 1;
                }
            }



            FXintf.wregWrite(0x810, an_v);
            FXintf.wregWrite(0x811, ksv_v);
            // 0x80e is always set 128 above the An position.
            FXintf.wregWrite(0x80e, an_v + 128);

            print_log("\r\n");
            byte bCaps = 0;

            status = source_ReadBCaps(ref bCaps, 0, Sink11Features_Support,3,0,1, 1);
            if (status != 0) return status;

            ulong BKSV = 0;
            status = source_ReadBksv(ref BKSV);
            if (status != 0) return status;

            if (g_rand_gen != 0)
                new Random().NextBytes(TxAn);

            An = (((ulong)TxAn[7] << 56) + ((ulong)TxAn[6] << 48) + ((ulong)TxAn[5] << 40) + ((ulong)TxAn[4] << 32) +
                    ((ulong)TxAn[3] << 24) + ((ulong)TxAn[2] << 16) + ((ulong)TxAn[1] << 8) + ((ulong)TxAn[0]));
            status = source_WriteAn(An);
            if (status != 0) return status;

            status = source_WriteAksv();
            if (status != 0) return status;

            ulong Km = 0;
            status = source_HdcpEng_Start(An, BKSV,TxKey, ref Km);
            if (status != 0) return status;

            status = source_CompareR0(An, Km, 0, bShortRead, b128FrameRead);
            if (status != 0) return status;

            hdcp_enable(source);

            print_log("\r\n");
            if (b128FrameRead != 0)
                status = source_128Frame_CompareRi(bShortRead, 5);
            else
                status = source_2s_CompareRi(bShortRead, 5);

            return status;

        }
        uint source_2C_04a_test(uint Sink11Features_Support = 0, uint bShortRead = 0, uint b128FrameRead = 1)
        {
            return source_2C_04_test(0, Sink11Features_Support, bShortRead, b128FrameRead);
        }
        uint source_2C_04b_test(uint Sink11Features_Support = 0, uint bShortRead = 1, uint b128FrameRead = 1)
        {
            return source_2C_04_test(0, Sink11Features_Support, bShortRead, b128FrameRead);
        }
        /// <summary>
        /// 2C-04c uses encryption position 1. 2C-04a and 2C-04b use position 0.
        /// </summary>
        uint source_2C_04c_test(uint Sink11Features_Support = 0, uint bShortRead = 0, uint b128FrameRead = 1)
        {
            return source_2C_04_test(1, Sink11Features_Support, bShortRead, b128FrameRead);
        }




#endif
    }


}
