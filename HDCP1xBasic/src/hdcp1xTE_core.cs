using System;
using System.Linq;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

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
        /// <summary>
        /// Programs the video pattern generator for one named timing ("480p", "720p", "1080p",
        /// "576p50"); in sink mode or with "NOPE" it turns info packets and the generator off
        /// instead. Any other name is only logged and nothing is programmed beyond HDMI/DVI mode
        /// and unmute.
        /// </summary>
        void vpg_set(string timing, UInt32 bHDMIMode = 1)
        {
            video_mode(bHDMIMode);

            // Initial value only survives in DVI mode, where no AVI packet is written; each HDMI
            // branch recomputes it.
            UInt32 CHECKSUM = 0x55;
            UInt32[] DByte = new UInt32[14];
            for (int i = 0; i < 14; i++)
            {
                DByte[i] = 0;
            }
            UInt32 VIC = 0;
            UInt32 reg = 0;

            UInt32 reg403 = FXintf.wregRead(reg403_Addr);
            UInt32 reg404 = FXintf.wregRead(reg404_Addr);

            video_mute(0);

            // Divider derived from g_ddc_output_clk; a zero value throws DivideByZeroException
            // before any timing is applied.
            FXintf.wregWrite(0x830, 12000 / g_ddc_output_clk);

            if (g_mode == "source" && timing == "480p")
            {
                print_log(string.Format("{2,-4}{0}({1})\r\n", System.Reflection.MethodInfo.GetCurrentMethod().Name, timing, " "));
                // Timings in pixels and lines: total 858 x 525 for 480p (720+16+62+60,
                // 480+9+6+30).
                ha = 720; va = 480; hfp = 16; hs = 62; hbp = 60; vfp = 9; vs = 6; vbp = 30;
                if (bHDMIMode != 0)
                {
                    // DB2 picture aspect bits: 0x18 marks 4:3 for the SD timings, 0x28 marks 16:9
                    // for 720p and 1080p.
                    DByte[2] = 0x18;
                    VIC = 2;
                    DByte[4] = VIC;
                    CHECKSUM = 0x82 + 0x02 + 0x0D;
                    for (int n = 1; n < 14; n++)
                        CHECKSUM += DByte[n];
                    // Checksum covers the AVI header bytes (0x82, 0x02, 0x0D) plus DB1..DB13, and
                    // is chosen so that header + checksum + data sum to 0 mod 256. For 480p:
                    // 0x82+0x02+0x0D+0x18+0x02 = 0xAB, so CHECKSUM = 256-0xAB = 0x55.
                    CHECKSUM = (256 - (CHECKSUM & 255));

                    reg = CHECKSUM | (DByte[1] << 8) | (DByte[2] << 16) | (DByte[3] << 24);
                    FXintf.wregWrite(0x8405, reg);  //DB0 ~ DB3
                    reg = DByte[4] | (DByte[5] << 8) | (DByte[6] << 16) | (DByte[7] << 24);
                    FXintf.wregWrite(0x8406, reg);  //DB4 ~ DB7
                    reg = DByte[8] | (DByte[9] << 8) | (DByte[10] << 16) | (DByte[11] << 24);
                    FXintf.wregWrite(0x8407, reg);  //DB8 ~ DB11
                    // DB12 and DB13 share register 0x8408 with other fields, so the upper 16 bits
                    // are read back and kept while only the low 16 bits are replaced.
                    reg = DByte[12] | (DByte[13] << 8) | (FXintf.wregRead(0x8408) & 0xffff0000);
                    FXintf.wregWrite(0x8408, reg);  //DB12 ~ DB13
                    // Info-packet enable and repeat bits are ORed into the values read at entry,
                    // so other bits of reg403/reg404 are preserved.
                    FXintf.wregWrite(reg403_Addr, reg403 | reg_avi_en | reg_avi_rpt | reg_aud_en | reg_aud_rpt);
                    FXintf.wregWrite(reg404_Addr, reg404 | reg_cp_en | reg_cp_rpt);
                }
                // Control word for 0x8040: bit0 enables, 0x20 enables the VIC; 480p and 576p leave
                // sync polarity bits clear, while 720p and 1080p set 0x04 and 0x08.
                reg = 0x01;  //enable
                reg |= 0x00;  //RGB444
                reg |= 0x00;  //00:4:3, 01:16:9, 10:64:27
                reg |= 0x20;  //VIC Enable
            }
            else if (g_mode == "source" && timing == "720p")
            {
                print_log(string.Format("{2,-4}{0}({1})\r\n", System.Reflection.MethodInfo.GetCurrentMethod().Name, timing, " "));
                ha = 1280; va = 720; hfp = 110; hs = 40; hbp = 220; vfp = 5; vs = 5; vbp = 20;
                if (bHDMIMode != 0)
                {
                    DByte[2] = 0x28;
                    VIC = 4;
                    DByte[4] = VIC;
                    CHECKSUM = 0x82 + 0x02 + 0x0D;
                    for (int n = 1; n < 14; n++)
                        CHECKSUM += DByte[n];
                    CHECKSUM = (256 - (CHECKSUM & 255));

                    reg = CHECKSUM | (DByte[1] << 8) | (DByte[2] << 16) | (DByte[3] << 24);
                    FXintf.wregWrite(0x8405, reg);  //DB0 ~ DB3
                    reg = DByte[4] | (DByte[5] << 8) | (DByte[6] << 16) | (DByte[7] << 24);
                    FXintf.wregWrite(0x8406, reg);  //DB4 ~ DB7
                    reg = DByte[8] | (DByte[9] << 8) | (DByte[10] << 16) | (DByte[11] << 24);
                    FXintf.wregWrite(0x8407, reg);  //DB8 ~ DB11
                    reg = DByte[12] | (DByte[13] << 8) | (FXintf.wregRead(0x8408) & 0xffff0000);
                    FXintf.wregWrite(0x8408, reg);  //DB12 ~ DB13
                    FXintf.wregWrite(reg403_Addr, reg403 | reg_avi_en | reg_avi_rpt | reg_aud_en | reg_aud_rpt);
                    FXintf.wregWrite(reg404_Addr, reg404 | reg_cp_en | reg_cp_rpt);
                }
                reg = 0x01;  //enable
                reg |= 0x04;  //HSYNC Polarity
                reg |= 0x08;  //VSYNC Polarity
                reg |= 0x20;  //VIC Enable
            }
            else if (g_mode == "source" && timing == "1080p")
            {
                print_log(string.Format("{2,-4}{0}({1})\r\n", System.Reflection.MethodInfo.GetCurrentMethod().Name, timing, " "));
                ha = 1920; va = 1080; hfp = 88; hs = 44; hbp = 148; vfp = 4; vs = 5; vbp = 36;
                if (bHDMIMode != 0)
                {
                    DByte[2] = 0x28;
                    VIC = 16;
                    DByte[4] = VIC;
                    CHECKSUM = 0x82 + 0x02 + 0x0D;
                    for (int n = 1; n < 14; n++)
                        CHECKSUM += DByte[n];
                    CHECKSUM = (256 - (CHECKSUM & 255));

                    reg = CHECKSUM | (DByte[1] << 8) | (DByte[2] << 16) | (DByte[3] << 24);
                    FXintf.wregWrite(0x8405, reg);  //DB0 ~ DB3
                    reg = DByte[4] | (DByte[5] << 8) | (DByte[6] << 16) | (DByte[7] << 24);
                    FXintf.wregWrite(0x8406, reg);  //DB4 ~ DB7
                    reg = DByte[8] | (DByte[9] << 8) | (DByte[10] << 16) | (DByte[11] << 24);
                    FXintf.wregWrite(0x8407, reg);  //DB8 ~ DB11
                    reg = DByte[12] | (DByte[13] << 8) | (FXintf.wregRead(0x8408) & 0xffff0000);
                    FXintf.wregWrite(0x8408, reg);  //DB12 ~ DB13
                    FXintf.wregWrite(reg403_Addr, reg403 | reg_avi_en | reg_avi_rpt | reg_aud_en | reg_aud_rpt);
                    FXintf.wregWrite(reg404_Addr, reg404 | reg_cp_en | reg_cp_rpt);
                }
                reg = 0x01;  //enable
                reg |= 0x04;  //HSYNC Polarity
                reg |= 0x08;  //VSYNC Polarity
                reg |= 0x20;  //VIC Enable
            }
            else if (g_mode == "source" && timing == "576p50")
            {
                print_log(string.Format("{2,-4}{0}({1})\r\n", System.Reflection.MethodInfo.GetCurrentMethod().Name, timing, " "));
                ha = 720; va = 576; hfp = 12; hs = 64; hbp = 68; vfp = 5; vs = 5; vbp = 39;
                if (bHDMIMode != 0)
                {
                    DByte[2] = 0x18;
                    VIC = 17;
                    DByte[4] = VIC;
                    CHECKSUM = 0x82 + 0x02 + 0x0D;
                    for (int n = 1; n < 14; n++)
                        CHECKSUM += DByte[n];
                    CHECKSUM = (256 - (CHECKSUM & 255));

                    reg = CHECKSUM | (DByte[1] << 8) | (DByte[2] << 16) | (DByte[3] << 24);
                    FXintf.wregWrite(0x8405, reg);  //DB0 ~ DB3
                    reg = DByte[4] | (DByte[5] << 8) | (DByte[6] << 16) | (DByte[7] << 24);
                    FXintf.wregWrite(0x8406, reg);  //DB4 ~ DB7
                    reg = DByte[8] | (DByte[9] << 8) | (DByte[10] << 16) | (DByte[11] << 24);
                    FXintf.wregWrite(0x8407, reg);  //DB8 ~ DB11
                    reg = DByte[12] | (DByte[13] << 8) | (FXintf.wregRead(0x8408) & 0xffff0000);
                    FXintf.wregWrite(0x8408, reg);  //DB12 ~ DB13
                    FXintf.wregWrite(reg403_Addr, reg403 | reg_avi_en | reg_avi_rpt | reg_aud_en | reg_aud_rpt);
                    FXintf.wregWrite(reg404_Addr, reg404 | reg_cp_en | reg_cp_rpt);
                }
                reg = 0x01;  //enable
                reg |= 0x00;  //RGB444
                reg |= 0x00;  //00:4:3, 01:16:9, 10:64:27
                reg |= 0x20;  //VIC Enable
            }
            else if (g_mode == "sink" || timing == "NOPE")
            {
                // Info packets are disabled before the generator is stopped, so no AVI/CP packet
                // is sent for a dead stream.
                FXintf.wregWrite(reg403_Addr, reg403 & ~(reg_avi_en | reg_avi_rpt | reg_aud_en | reg_aud_rpt));
                FXintf.wregWrite(reg404_Addr, reg404 & ~(reg_cp_en | reg_cp_rpt));
                vpg_disable(bHDMIMode);
                return;
            }
            else
            {
                print_log(string.Format("Undefined timing({0})\r\n", timing));
                return;
            }

            // Reprogramming is skipped when all five generator registers already hold the wanted
            // values, which avoids a needless 600 ms of waits and a TX reset.
            if (FXintf.wregRead(0x8041) != ((ha << 16) | va) || FXintf.wregRead(0x8042) != ((hfp << 16) | hs)
                || FXintf.wregRead(0x8043) != ((hbp << 16) | vfp) || FXintf.wregRead(0x8044) != ((vs << 16) | vbp)
                || FXintf.wregRead(0x8040) != reg)
            {
                // Generator must be turned off and left off for 100 ms before new timings are
                // loaded.
                vpg_disable(bHDMIMode);

                //Wait for 100ms
                wait_ms(source, 100);

                //As soon as possible after turning off VPG and waiting for 100 ms, VPG be turned on to generate video data.
                //Programming order must as follow
                FXintf.wregWrite(0x8041, ((ha << 16) | va));
                // The four timing registers are written before the control register 0x8040, so the
                // generator is enabled only after its geometry is complete.
                FXintf.wregWrite(0x8042, ((hfp << 16) | hs));
                FXintf.wregWrite(0x8043, ((hbp << 16) | vfp));
                FXintf.wregWrite(0x8044, ((vs << 16) | vbp));
                FXintf.wregWrite(0x8040, reg);

                //Wait for 500ms
                wait_ms(source, 500);

                // Reset HDMI_TX to clear old information
                uint _Reset = FXintf.wregRead(0x8000);
                // Bits 0 and 8 of 0x8000 are cleared and then set again to pulse the reset; all
                // other bits keep the value read just before.
                FXintf.wregWrite(0x8000, _Reset & 0xfffffefe);
                FXintf.wregWrite(0x8000, _Reset | 0x101);  // HDMI_TX and DDC->HDMI
            }
        }

        /// <summary>
        /// Nonzero bNoSignal sets bit 31 of 0x211 to mute the output and also clears info-packet
        /// enables; zero only clears bit 31 and leaves the packet enables untouched.
        /// </summary>
        public void video_mute(UInt32 bNoSignal = 0)
        {
            UInt32 reg;

            if (bNoSignal != 0)
            {
                print_log(string.Format("{0,-4}Mute signal output.\r\n", ""));
                reg = FXintf.wregRead(0x211);
                FXintf.wregWrite(0x211, reg | 0x80000000);
                source_WregWriteBit(reg403_Addr, reg_avi_en | reg_avi_rpt | reg_aud_en | reg_aud_rpt, 0, 3);
                source_WregWriteBit(reg404_Addr, reg_cp_en | reg_cp_rpt, 0, 3);
            }
            else
            {
                print_log(string.Format("{0,-4}Signal output enable.\r\n", ""));
                reg = FXintf.wregRead(0x211);
                FXintf.wregWrite(0x211, reg & 0x7FFFFFFF);
            }
        }

        /// <summary>
        /// Bit 28 of 0x211 selects HDMI (set) or DVI (clear); all other bits are kept.
        /// </summary>
        private void video_mode(UInt32 bHDMIMode)
        {
            UInt32 reg;

            reg = FXintf.wregRead(0x211);
            if (bHDMIMode != 0)
            {
                print_log(string.Format("{0,-4}Enter HDMI Mode.\r\n", ""));
                FXintf.wregWrite(0x211, reg | 0x10000000);
            }
            else
            {
                print_log(string.Format("{0,-4}Enter DVI Mode.\r\n", ""));
                FXintf.wregWrite(0x211, reg & 0xEFFFFFFF);
            }
        }

        /// <summary>
        /// Mode is switched first, then the TX output is held for 1000 ms before muting and
        /// clearing 0x8040, which stops the generator.
        /// </summary>
        public void vpg_disable(UInt32 bHDMIMode, UInt32 bNoSignal = 0)
        {
            video_mode(bHDMIMode);

            //To waite tx output dc for 1000 ms
            wait_ms(source, 1000);

            video_mute(bNoSignal);
            FXintf.wregWrite(0x8040, 0x00000000);
        }

#if !HDCP2X
        /// <summary>
        /// Picks TX and RX lane types from g_DEVICE and g_mode; for MHL with any g_mode other than
        /// "source" or "sink" nothing is configured and no error is printed.
        /// </summary>
        void interface_set()
        {
            if (g_DEVICE == "HDMI")		//HDMI source - HDMI sink
            {
                tx_configure("HDMI");
                rx_configure("HDMI");
            }
            else if (g_DEVICE == "MHL")	//MHL source - HDMI sink / HDMI source - MHL sink
            {
                if (g_mode == "source")
                {
                    tx_configure("MHL");
                    rx_configure("HDMI");
                }
                else if (g_mode == "sink")
                {
                    tx_configure("HDMI");
                    rx_configure("MHL");
                }
            }
            else
            {
                print_result("Error!!! DEVICE lane has to be betwen HDMI or MHL\r\n");
            }
        }

        /// <summary>
        /// SP1: stops video in DVI mode with the output muted, disables HDCP, then waits for the TX
        /// PHY before checking the link.
        /// </summary>
        uint source_sp01()
        {
            vpg_disable(0, 1);

            uint ret = hdcp_disable(source);
            if (ret != 0)
            {
                return ret;
            }

            wait_ms(source, 3000); //wait TX PHY ready
            // Connection is checked only after the 3000 ms settle, since an earlier check can fail
            // while the PHY is still starting.
            ret = Connect("rx", source, g_time_out);
            if (ret != 0)
            {
                print_result(string.Format("{0,-4}Error[SP1]: HDMI not connected!\r\n", " "));
                return ret;
            }

            return ret;
        }

        /// <summary>
        /// SP2: expects HDMI_MODE clear in BStatus because the output is still DVI and muted. A
        /// BStatus read failure is not treated as an error here; only a set bit fails.
        /// </summary>
        uint source_sp02()
        {
            UInt32 BStatus = 0;

            uint ret = 0;

            //SP2.	TE reads BStatus from the DUT and check its HDMI_MODE bit
            //TE verifies that BSTATUS.HDMI_MODE field reads as 0x0, forcing DUT to generate a DVI-compatible data stream (Refer to 'Test Setup')
            ret = source_ReadBStatus(ref BStatus, 0);
            if (0 == ret)
            {
                if ((BStatus & BSTATUS_HDMI_MODE_MASK) != 0x0)
                {
                    print_result(string.Format("{0,-4}Error[SP2]: BStatus HDMI bit is one!!\r\n", " "));
                    return Error_source_test;
                }
            }

            return 0;
        }

        /// <summary>
        /// SP3: maps g_VPG_EN 1..4 to a timing; any other value gives "NOPE", which stops the
        /// generator instead of starting it. PLL is set before the generator.
        /// </summary>
        uint source_sp03(UInt32 bHDMIMode)
        {
            ulong Bksv;
            uint ret;

            string timing = "NOPE";
            if (0x1 == g_VPG_EN)
            {
                timing = "480p";
            } 
            else if (0x2 == g_VPG_EN)
            {
                timing = "720p";
            }
            else if (0x3 == g_VPG_EN)
            {
                timing = "1080p";
            }
            else if (0x4 == g_VPG_EN)
            {
                timing = "576p50";
            }
            pll_set(timing);
            vpg_set(timing, bHDMIMode);
            print_log(string.Format("{0,-4}>>  TE has started the output of TMDS\r\n", ""));
            Bksv = 0;
            // Last argument 1 turns a missing Bksv response into a warning, so SP3 still passes
            // when the DUT does not answer yet.
            ret = source_ReadBksv(ref Bksv, 3, 1);
            if (0 != ret)
            {
                return ret;
            }
            return 0;
        }

        /// <summary>
        /// SP4: reads each reserved range of the receiver at DDC address 0x74 and fails on the
        /// first nonzero byte. Ranges longer than 8 bytes are read in 8-byte chunks because chVal
        /// holds only 8 bytes; for example 124 bytes from 0x44 take 15 full reads and one 4-byte
        /// read.
        /// </summary>
        uint source_sp04()
        {
            byte[] chVal = new byte[8];
            uint ret = 0;

            int[] TestRegAdds = new int[] { 0x005, 0x00B, 0x016, 0x034, 0x044 };
            int[] TestRegNums = new int[] { 3, 5, 2, 12, 124 };

            int[] TestRegAdds_HDCP2x = new int[] { 0x005, 0x00B, 0x016, 0x034, 0x044, 0x050, 0x051, 0x061, 0x072, 0x081 };
            int[] TestRegNums_HDCP2x = new int[] { 3, 5, 2, 12, 12, 1, 15, 15, 14, 63 };
            int TestRegAdds_TmpValue = 0;
            int TestRegNums_TmpValue = 0;

            /*
             * Regardless that the result reported by Protocol Checker PC tool (e.g. 'Sink Checker Results.doc') indicates whether DUT passed this SP,
             * TE shall examine at least the 5 locations listed in the table below, which are convenient go/no-go indicators.
             * "Check Protocol Checker PC results" is applied to all references below
             * */
            int i = 0;
            int nTmp1 = 0;
            int nTmp2 = 0;
            // Without HDCP 2.x support only the five 1.x reserved ranges are checked; with it, the
            // 2.x register ranges are checked too.
            if (g_sink_hdcp2x_supported == 0u)
            {
                for (i = 0; i < TestRegAdds.Count(); i++)
                {
                    TestRegAdds_TmpValue = TestRegAdds[i];
                    TestRegNums_TmpValue = TestRegNums[i];
                    while (TestRegNums_TmpValue > 8)
                    {
                        ret = FXintf.ddc_readburst(0x74, TestRegAdds_TmpValue, chVal, 8, 0, 3);
                        if (ret != 0)
                        {
                            print_result(string.Format("{0,-4}Error[SP4]: read {1} resverved bytes from 0x{2:x} failed.\r\n", "", TestRegNums_TmpValue, TestRegAdds_TmpValue));
                            return Error_source_test;
                        }

                        //Check Protocol Checker PC results
                        for (nTmp1 = 0; nTmp1 < 8; nTmp1++)
                        {
                            if (chVal[nTmp1] != 0)
                            {
                                print_result(string.Format("{0,-4}Error[SP4]: Reg[0x{1:x}] = 0x{2:x}, not zero (Refer to 'Ref-2C-2')\r\n", "", TestRegAdds_TmpValue + nTmp1, chVal[nTmp1]));
                                return Error_source_test;
                            }
                        }
                        TestRegAdds_TmpValue += 8;
                        TestRegNums_TmpValue -= 8;
                    }
                    if (TestRegNums_TmpValue > 0)
                    {
                        ret = FXintf.ddc_readburst(0x74, TestRegAdds_TmpValue, chVal, TestRegNums_TmpValue, 0, 3);
                        if (ret != 0)
                        {
                            print_result(string.Format("{0,-4}Error[SP4]: read {1} resverved bytes from 0x{2:x} failed.\r\n", "", TestRegNums_TmpValue, TestRegAdds_TmpValue));
                            return Error_source_test;
                        }
                        //Check Protocol Checker PC results
                        for (nTmp2 = 0; nTmp2 < TestRegNums_TmpValue; nTmp2++)
                        {
                            if (chVal[nTmp2] != 0)
                            {
                                print_result(string.Format("{0,-4}Error[SP4]: Reg[0x{1:x}] = 0x{2:x}, not zero (Refer to 'Ref-2C-2')\r\n", "", TestRegAdds_TmpValue + nTmp2, chVal[nTmp2]));
                                return Error_source_test;
                            }
                        }
                    }
                }
            }
            else
            {
                for (i = 0; i < TestRegAdds_HDCP2x.Count(); i++)
                {
                    TestRegAdds_TmpValue = TestRegAdds_HDCP2x[i];
                    TestRegNums_TmpValue = TestRegNums_HDCP2x[i];
                    while (TestRegNums_TmpValue > 8)
                    {
                        ret = FXintf.ddc_readburst(0x74, TestRegAdds_TmpValue, chVal, 8, 0, 3);
                        if (ret != 0)
                        {
                            print_result(string.Format("{0,-4}Error[SP4]: read {1} resverved bytes from 0x{2:x} failed.\r\n", "", TestRegNums_TmpValue, TestRegAdds_TmpValue));
                            return Error_source_test;
                        }

                        //Check Protocol Checker PC results
                        for (nTmp1 = 0; nTmp1 < 8; nTmp1++)
                        {
                            if (chVal[nTmp1] != 0)
                            {
                                print_result(string.Format("{0,-4}Error[SP4]: Reg[0x{1:x}] = 0x{2:x}, not zero (Refer to 'Ref-2C-2')\r\n", "", TestRegAdds_TmpValue + nTmp1, chVal[nTmp1]));
                                return Error_source_test;
                            }
                        }
                        TestRegAdds_TmpValue += 8;
                        TestRegNums_TmpValue -= 8;
                    }
                    if (TestRegNums_TmpValue > 0)
                    {
                        ret = FXintf.ddc_readburst(0x74, TestRegAdds_TmpValue, chVal, TestRegNums_TmpValue, 0, 3);
                        if (ret != 0)
                        {
                            print_result(string.Format("{0,-4}Error[SP4]: read {1} resverved bytes from 0x{2:x} failed.\r\n", "", TestRegNums_TmpValue, TestRegAdds_TmpValue));
                            return Error_source_test;
                        }


                        // At 0x50 (the single byte listed after 0x44) the byte is not required to
                        // be zero; instead bit 2 must be set, and the zero check is skipped by
                        // clearing the count.
                        if (TestRegAdds_TmpValue == TestRegAdds_HDCP2x[5])
                        {
                            TestRegNums_TmpValue = 0;

                            if ((chVal[0] & (1 << 2)) == 0)
                            {
                                print_result(string.Format("{0,-4}Error[SP4]: Reg[0x{1:x}] = 0x{2:x}, BIT2 is not set\r\n", "", TestRegAdds_TmpValue, chVal[0]));
                                return Error_source_test;
                            }
                        }

                        //Check Protocol Checker PC results
                        for (nTmp2 = 0; nTmp2 < TestRegNums_TmpValue; nTmp2++)
                        {
                            if (chVal[nTmp2] != 0)
                            {
                                print_result(string.Format("{0,-4}Error[SP4]: Reg[0x{1:x}] = 0x{2:x}, not zero (Refer to 'Ref-2C-2')\r\n", "", TestRegAdds_TmpValue + nTmp2, chVal[nTmp2]));
                                return Error_source_test;
                            }
                        }
                    }
                }
            }

            // Logged time is the interval since the previous timed command, and the stopwatch
            // restarts so the next entry measures from here.
            int LastMS = (int)Main_StopWatch.ElapsedMilliseconds;
            Main_StopWatch.Restart();
            print_log(string.Format("{0:d3} [{1,-4}ms]  {2,-30}\r\n", Cmd_Count++, LastMS, "Read Reserved Bits[SP4]"));

            return 0;
        }

        /// <summary>
        /// SP5: all 5 bytes read back for the KSV must be zero; a failed read also fails the step.
        /// </summary>
        uint source_sp05()
        {
            byte[] chVal = new byte[5];
            uint ret = 0;
            int LastMS = 0;
            ret = FXintf.ReadKSV(ref chVal);
            if (0 != ret)
            {
                //Sub-SP1: TE tries to read the Ksv from DUT as per SP5(1) and/or SP5(2).
                print_result(string.Format("{0,-4}Error[SP5]: read KSV failed\r\n", ""));
                return Error_source_test;
            }

            LastMS = (int)Main_StopWatch.ElapsedMilliseconds;
            Main_StopWatch.Restart();
            print_log(string.Format("{0:d3} [{1,-4}ms]  {2,-30}\r\n", Cmd_Count++, LastMS, "Read KSV[SP5]"));

            //Check Protocol Checker PC results
            for (int i = 0; i < 5; i++)
            {
                if (chVal[i] != 0)
                {
                    print_result(string.Format("{0,-4}Error[SP5]: KSV[0x{1:x}] = 0x{2:x}, not zero (Refer to 'Ref-2C-3')\r\n", "", i, chVal[i]));
                    return Error_source_test;
                }
            }

            return 0;
        }

        /// <summary>
        /// SP6: waits 480 ms after output starts, then expects HDMI_MODE to match the mode being
        /// sent. Unlike SP2, a BStatus read failure fails this step.
        /// </summary>
        uint source_sp06(UInt32 bHDMIMode)
        {
            UInt32 BStatus = 0;
            uint ret = 0;
            wait_ms(source, 480);

            ret = source_ReadBStatus(ref BStatus, 3);
            if (0 == ret)
            {
                if (bHDMIMode != 0)
                {
                    if ((BStatus & BSTATUS_HDMI_MODE_MASK) == 0x0)
                    {
                        print_result(string.Format("{0,-4}Error[SP6]: BStatus HDMI bit is 0 (Refer to 'Ref-2C-4')!!\r\n", ""));
                        return Error_source_test;
                    }
                }
                else
                {
                    if ((BStatus & BSTATUS_HDMI_MODE_MASK) != 0x0)
                    {
                        print_result(string.Format("{0,-4}Error[SP6]: BStatus HDMI bit is 1!!\r\n", ""));
                        return Error_source_test;
                    }
                }
            }
            else
            {
                return Error_source_test;
            }
            return 0;
        }

        /// <summary>
        /// Runs SP1 to SP6 in order and stops at the first failing step, always returning
        /// Error_source_test rather than the step's own code.
        /// </summary>
        uint source_BeforeAuth(uint bHDMIMode = 1)
        {
            uint ret = 0;

            // Any pending DDC transfer and queued packets are dropped first so earlier commands
            // cannot interleave with the SP reads.
            FXintf.ddc_abort();  //cancel occupied DDC bus
            FXintf.clear_ddc_fifo(); //clear DDC cmd packet & sequence packet

            //<== SP1-6 ==>
            print_log(string.Format("Before starting authentication\r\n"));
            FXintf.wregWrite(0x80E, 0x80);  //set cptrans offset
            //SP1.	Prior to running authentication,
            //	TE disables HDCP encryption and disables TMDS signals with mute the TMDS output, and start re-authentication at once.
            //	TE also checks if DUT has detected TMDS clock.
            {
                ret = source_sp01();
                if (ret != 0)
                {
                    return Error_source_test;
                }
            }				//<== SP1-1 ==>

            //SP2.	TE reads BStatus from the DUT and check its HDMI_MODE bit
            //TE verifies that BSTATUS.HDMI_MODE field reads as 0x0, forcing DUT to generate a DVI-compatible data stream (Refer to 'Test Setup')
            {
                ret = source_sp02();
                if (ret != 0)
                {
                    return Error_source_test;
                }
            }					//<== SP2-3 ==>

            //SP3.	TE outputs TMDS clock (and TMDS data unencrypted) to the DUT
            ret = source_sp03(bHDMIMode);  //Add argument(bHDMIMode) for HDCP TRD rev 1.6
            if (ret != 0)
            {
                return Error_source_test;
            }				//<== SP3-1 ==>

            //SP4.	TE tries to read reserved locations in the DUT HDCP receiver registers
            {
                ret = source_sp04();
                if (ret != 0)
                {
                    return Error_source_test;
                }
            }					//<== SP4-13 ==>

            //SP5.	TE also tries to read all of the 5 bytes comprising the DUT Book of Ksvs
            {
                ret = source_sp05();
                if (ret != 0)
                {
                    //Sub-SP1: TE tries to read the Ksv from DUT as per SP5(1) and/or SP5(2).
                    return Error_source_test;
                }
            }					//<== SP5-1 ==>

            //SP6.	After at least 480 ms, TE reads BStatus from the DUT and check its HDMI_MODE bit
            //TE verifies that the BSTATUS.HDMI_MODE field reads as 0x1, both allowing DUT to generate a DVI-compatible data stream and requiring DUT to generate an HDMI-compatible data stream (Refer to 'Test Setup')
            //TE also polls BCaps to determine when DUT is ready for authentication.
            {
                ret = source_sp06(bHDMIMode);
                if (ret != 0)
                {
                    return Error_source_test;
                }
            }					//<== SP6-3 ==>

            return 0;
        }

        /// <summary>
        /// Makes up to reTryTimes extra attempts after the first read (so 4 reads with the
        /// default). The two bytes are little-endian: BStatus = byte1 &lt;&lt; 8 | byte0.
        /// </summary>
        uint source_ReadBStatus(ref UInt32 BStatus, uint reTryTimes = 3)
        {
            uint ret = 0;
            byte[] BStatusAry = new byte[2];
            ret = FXintf.ReadBstatus(ref BStatusAry);
            while (ret != 0 && reTryTimes != 0)
            {
                print_log(string.Format("{0,-4}Retry to Read Bstatus\r\n", ""));
                ret = FXintf.ReadBstatus(ref BStatusAry);
                reTryTimes--;
            }

            if (ret != 0)
            {
                print_result(string.Format("{0,-4}Error[ReadBStatus]: NO response for the read access of BStatus!\r\n", ""));
                return Error_source_test;
            }

            BStatus = (((UInt32)BStatusAry[1]) << 8) + (UInt32)BStatusAry[0];

            // Stopwatch is created lazily so the first timed command logs close to 0 ms.
            if (null == Main_StopWatch)
                Main_StopWatch = Stopwatch.StartNew();
            int LastMS = (int)Main_StopWatch.ElapsedMilliseconds;
            Main_StopWatch.Restart();
            print_result(string.Format("{0:d3} [{1,-4}ms]  {2,-30} 0x{3:x4}\r\n", Cmd_Count++, LastMS, "Read BStatus", BStatus));

            return ret;
        }

        /// <summary>
        /// Buffer is sized at 5 bytes per device; devcnt of 0 gives an empty list and only the
        /// header is printed. reTryTimes is not used.
        /// </summary>
        uint source_ReadRepeaterKSV(ref byte[] KSV, uint devcnt, uint reTryTimes = 3)
        {
            uint ret = 0;
            byte[] List = new byte[5 * devcnt];
            ret = FXintf.RepReadKSV(ref List, devcnt);
            if (ret != 0)
            {
                print_result(string.Format("{0,-4}Error[Read DUT KSV FIFO]: NO response for the read access of KSV FIFO!\r\n", ""));
                return Error_source_test;
            }

            KSV = List;

            if (Main_StopWatch == null)
                Main_StopWatch = Stopwatch.StartNew();
            int LastMS = (int)Main_StopWatch.ElapsedMilliseconds;
            Main_StopWatch.Restart();
            print_result(string.Format("{0:d3} [{1,-4}ms]  {2,-30} ", Cmd_Count++, LastMS, "Read KSV FIFO"));
            for (int nTmp = 0; nTmp < 5 * devcnt; nTmp++)
            {
                print_result(string.Format("0x{0:x2} ", List[nTmp]));
            }
            print_result("\r\n");
            return 0;
        }

        /// <summary>
        /// Printing assumes VpBuf holds at least 20 bytes, and it is printed even when the read
        /// fails; the read result is returned unchanged.
        /// </summary>
        uint source_ReadVp(ref byte[] VpBuf)
        {
            uint ret = 0;
            ret = FXintf.ReadVp(ref VpBuf);

            if (Main_StopWatch == null)
                Main_StopWatch = Stopwatch.StartNew();
            int LastMS = (int)Main_StopWatch.ElapsedMilliseconds;
            Main_StopWatch.Restart();
            print_result(string.Format("{0:d3} [{1,-4}ms]  {2,-30} ", Cmd_Count++, LastMS, "Read V'"));
            for (int nTmp = 0; nTmp < 20; nTmp++)
            {
                print_result(string.Format("0x{0:x2} ", VpBuf[nTmp]));
            }
            print_result("\r\n");
            return ret;
        }

        //This function actually doesn't write
        uint source_ReadBCaps(ref byte BCaps, uint bRepeater, uint b11Feat_Support,
            uint reTryTimes = 3,
            uint not_check_bcaps = 0,	//check何種RX BCaps bit. e.g.check S component  var_12_RX_BCAPS01
            uint not_check_readybit = 1,	//check 'Ready bit == 0';   Should be checked only for SP4(3), SP9(3), and SP21 for after RSen transition (Refer to 'DUT Test Coordination')
            uint not_check_b11Feat_Support = 0)	//check interactions b11Feat_Support      var_12_RX_BCAPS01
        {
            uint ret = 0;
            byte[] BCapsBuf = new byte[1];
            ret = FXintf.ReadBcaps(ref BCapsBuf);

            if (ret != 0)
            {
                print_result(string.Format("{0,-4}Error[ReadBCaps]: NO response for the read access of BCaps!\r\n", ""));
                return Error_source_test;
            }

            BCaps = BCapsBuf[0];

            if (Main_StopWatch == null)
                Main_StopWatch = Stopwatch.StartNew();
            int LastMS = (int)Main_StopWatch.ElapsedMilliseconds;
            Main_StopWatch.Restart();
            print_result(string.Format("{0:d3} [{1,-4}ms]  {2,-30} 0x{3:x2}\r\n", Cmd_Count++, LastMS, "Read BCaps", BCaps));

            //不做任何額外檢查
            if (not_check_bcaps != 0)
            {
                return 0;
            }

            //檢查是否與預期相符合(RepeaterBit var_12_RX_BCAPS01)
            if (bRepeater != 0 && (BCaps & BCAPS_REPEATER_MASK) == 0x0)
            {
                print_result(string.Format("{0,-4}Error[ReadBCaps]: Repeater Bit is 0, expect 1!\r\n", ""));
                return Error_source_test;
            }
            else if (bRepeater == 0 && (BCaps & BCAPS_REPEATER_MASK) != 0x0)
            {
                print_result(string.Format("{0,-4}Error[ReadBCaps]: Repeater Bit is 1, expect 0! (Refer to 'Ref-2C-5')\r\n", ""));
                return Error_source_test;
            }

            //檢查是否與預期相符合(Ready Bit Ref-3C-I-1)
            if ((not_check_readybit == 0) && (bRepeater != 0) && ((BCaps & BCAPS_READY_MASK) != 0x0))
            {
                print_result(string.Format("{0,-4}Error[ReadBCaps]: Ready Bit is 1, expect 0! (Refer to 'Ref-3C-I-1')\r\n", ""));
                return Error_source_test;
            }

            //檢查是否與預期相符合(var_12_RX_BCAPS01)
            if (not_check_b11Feat_Support == 0)
            {
                if (b11Feat_Support != 0 && (BCaps & BCAPS_11FEATURES_MASK) == 0x0)
                {
                    print_result(string.Format("{0,-4}Error[ReadBCaps]: 1.1_FEATURES Bit is 0, expect 1! (Refer to 'Ref-2C-5')\r\n", ""));
                    return Error_source_test;
                }
                else if (b11Feat_Support == 0 && (BCaps & BCAPS_11FEATURES_MASK) != 0x0)
                {
                    print_result(string.Format("{0,-4}Error[ReadBCaps]: 1.1_FEATURES Bit is 1, expect 0! (Refer to 'Ref-2C-5')\r\n", ""));
                    return Error_source_test;
                }
            }

            return 0;
        }

        /// <summary>
        /// Fails unless the 40-bit Bksv has exactly 20 bits set. With WarningForNoRsp nonzero a
        /// missing response returns 0 and Bksv is left unchanged.
        /// </summary>
        uint source_ReadBksv(ref UInt64 Bksv, uint reTryTimes = 3, uint WarningForNoRsp = 0)
        {
            uint ret = 0;
            ulong nBksv = 0UL;
            ret = FXintf.ReadBksv(ref nBksv);

            if (ret != 0)
            {
                if (WarningForNoRsp != 0)
                {
                    print_result(string.Format("{0,-4}WARNING[SP3]: DUT does not response to the read access of Bksv (Refer to 'Ref-2C-1')\r\n", ""));
                    return 0;
                }
                else
                {
                    print_result(string.Format("{0,-4}Error[ReadBksv]: NO response for the read access of Bksv!\r\n", ""));
                    return Error_source_test;
                }
            }

            ulong nBksvOnes = 0; //the number of one in 40 bits Bksv
            Bksv = nBksv;

            if (Main_StopWatch == null)
                Main_StopWatch = Stopwatch.StartNew();
            int LastMS = (int)Main_StopWatch.ElapsedMilliseconds;
            Main_StopWatch.Restart();
            print_result(string.Format("{0:d3} [{1,-4}ms]  {2,-30} 0x{3:x5}\r\n", Cmd_Count++, LastMS, "Read Bksv", Bksv));

            // Counts ones over bits 0..39 only; higher bits of the 64-bit value are ignored.
            for (int nTmp = 0; nTmp < 40; nTmp++)
            {
                nBksvOnes = nBksvOnes + ((Bksv >> nTmp) & 1);
            }
            if (nBksvOnes != 20)
            {
                print_result(string.Format("{0,-4}Error[ReadBksv]: Not contain 20 ones in Bksv! (Refer to 'Ref-2C-6')\r\n", ""));
                return Error_source_test;
            }

            return 0;
        }

        /// <summary>
        /// Retries up to reTryTimes times, and the last result is returned even if all attempts
        /// fail.
        /// </summary>
        uint source_WriteAinfo(byte Ainfo, uint reTryTimes = 3)
        {
            uint ret = 0;
            byte[] byCmd = new byte[1] { Ainfo };
            ret = FXintf.WriteAinfo(byCmd);

            while (ret != 0 && reTryTimes != 0)
            {
                print_log(string.Format(string.Format("{0,-4}Retry to Write Ainfo\r\n", "")));
                ret = FXintf.WriteAinfo(byCmd);
                reTryTimes--;
            }

            if (null == Main_StopWatch)
                Main_StopWatch = Stopwatch.StartNew();
            int LastMS = (int)Main_StopWatch.ElapsedMilliseconds;
            Main_StopWatch.Restart();
            print_result(string.Format("{0:d3} [{1,-4}ms]  {2,-30} 0x{3:x1}\r\n", Cmd_Count++, LastMS, "Write Ainfo", Ainfo));

            return ret;
        }

        /// <summary>
        /// An is sent least significant byte first. Main_StopWatch must already exist, because this
        /// method does not create it.
        /// </summary>
        uint source_WriteAn(UInt64 An, uint reTryTimes = 3)
        {
            uint ret = 0;
            byte[] byCmd = new byte[8] { (byte)(An), (byte)(An >> 8), (byte)(An >> 16), (byte)(An >> 24),
											(byte)(An >> 32), (byte)(An >> 40), (byte)(An >> 48), (byte)(An >> 56) };
            ret = FXintf.WriteAn(byCmd);
            int LastMS = (int)Main_StopWatch.ElapsedMilliseconds;
            Main_StopWatch.Restart();
            print_result(string.Format("{0:d3} [{1,-4}ms]  {2,-30} 0x{3:x8}\r\n", Cmd_Count++, LastMS, "Write An", An));

            return ret;
        }

        /// <summary>
        /// Sub_StopWatch is restarted at Aksv write so later steps can time from this write.
        /// </summary>
        private uint source_WriteAksv()
        {
            uint ret = 0;
            ret = FXintf.WriteAksv(this.chAksv);
            if (null == Sub_StopWatch)
                Sub_StopWatch = Stopwatch.StartNew();
            else
                Sub_StopWatch.Restart();
            if (null == Main_StopWatch)
                Main_StopWatch = Stopwatch.StartNew();
            int LastMS = (int)Main_StopWatch.ElapsedMilliseconds;
            Main_StopWatch.Restart();
            print_result(string.Format("{0:d3} [{1,-4}ms]  {2,-30} 0x{3:x5} {4}\r\n", Cmd_Count++, LastMS, "Write Aksv", this.TxKsv, ""));
            return ret;
        }

        /// <summary>
        /// An and Km are each split over two 32-bit registers, low word first. For a repeater, bit
        /// 30 is set in the high-word write of Km.
        /// </summary>
        private uint source_HdcpEng_Start(UInt64 An, UInt64 Bksv, UInt64[] TxKey, ref UInt64 Km, UInt64 bRepeater = 0)
        {
            FXintf.wregWrite(0x809, (uint)An);
            FXintf.wregWrite(0x80a, (uint)(An >> 32));

            Km = FXintf.GetKm(TxKey, Bksv);
            print_result(string.Format("{0,-4}Km : 0x{1:x}\r\n", "", Km));
            FXintf.wregWrite(0x80B, (uint)Km);
            if (bRepeater != 0)
                FXintf.wregWrite(0x80C, (uint)((1 << 30) | (Km >> 32)));
            else
                FXintf.wregWrite(0x80C, (uint)(Km >> 32));
            // After 5 ms, if bit 28 of 0x80C reads set, bits 26, 24, 25 and 27 are set in that
            // order.
            wait_ms(source, 5);
            UInt32 Reg80cValue = FXintf.wregRead(0x80C);
            if ((Reg80cValue & (1 << 28)) != 0)
            {
                source_WregWriteBit(0x80C, (1 << 26), (1 << 26));
                source_WregWriteBit(0x80C, (1 << 24), (1 << 24));
                source_WregWriteBit(0x80C, (1 << 25), (1 << 25));
                source_WregWriteBit(0x80C, (1 << 27), (1 << 27));
            }

            print_log(string.Format("{0,-4}The first part of authentication has started\r\n", ""));
            return 0;
        }
#endif
    }
}
