using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;

using System.Windows;
using System.Threading;
using System.Security.Cryptography;


#if HDCP2X
namespace HDCP2xBasic {
    public partial class hdcp2xTE_core {
#else
namespace HDCP1xBasic {
    public partial class hdcp1xTE_core {
#endif
#if !HDCP2X
        #region enable/disable/assert/reset
        //----------------------
        //   assert reset side_rx i.e. quad primitive
        //----------------------
        public unsafe UInt32 risc_reset_assert(devstruct dev) {
            FXintf.wregWrite(dev.regbase + RISC_CR_ADDR, RESET | 1U << RISC_RESET);
            return 0;
        }
        public unsafe UInt32 risc_reset_release(devstruct dev) {
            FXintf.wregWrite(dev.regbase + RISC_CR_ADDR, SET | 1U << RISC_RESET);
            return 0;
        }
        public unsafe UInt32 main_fpga_reset() {
            return 0;
        }

        //----------------------
        //   hdcp 1x test engine enable
        //----------------------
        public unsafe UInt32 enable_te(devstruct dev) {
            if (g_init_verbose > 0) {
                print_log(String.Format("{2,-4}{0}::{1}\r\n", dev.DevName, MethodBase.GetCurrentMethod().Name, "")); // 01/16/2014 method get
            }
            FXintf.wregWrite(dev.regbase + C_RADDR, SET | 1U << CR_HDCP_TE_EN);
            return 0;
        }
        public unsafe UInt32 disable_te(devstruct dev) {
            if (g_init_verbose > 0) {
                print_log(String.Format("{2,-4}{0}::{1}\r\n", dev.DevName, MethodBase.GetCurrentMethod().Name, "")); // 01/16/2014 method get
            }
            FXintf.wregWrite(dev.regbase + C_RADDR, RESET | 1U << CR_HDCP_TE_EN);
            return 0;
        }

        #endregion
        #region timing parameter check

        
        public unsafe UInt32 time_check(devstruct dev, UInt32 time, string msg_name) {
            // A time of 0 disables the check. A real time equal to the limit passes.
            if (time != 0) {
                UInt32 real_time = get_msg_time(dev);
                if (real_time > time) {
                    print_result(String.Format("time_check Error: {0},time({1}),real({2} ms)\r\n", msg_name, time, real_time));
                    return (Error_time_check);
                } else {
                    if (g_verbose > 1) {
                        print_result(String.Format("Satisfy Timing: {0}({1} ms>{2} ms)\r\n", msg_name, time, real_time));
                    }
                }
            }
            return 0;
        }
        unsafe UInt32 get_msg_time(devstruct dev) {
            double etime = get_time_ms(dev, MSG_CUR_MSG_ETIME_ADDR);
            double stime = get_time_ms(dev, MSG_PREV_MSG_STIME_ADDR);

            // This is the span from the previous message's start to the current message's end,
            // truncated to whole milliseconds.
            return (UInt32)(etime - stime);
        }
        unsafe UInt32 get_real_time_obsolete(devstruct dev, UInt32 display = 0) {
            double real_time = 0;
            real_time = get_time_ms(dev, REAL_TIME_ADDR);
            if (display > 0) {
                print_log(String.Format("real time: {0}ms\r\n", real_time));
            }
            return (UInt32)real_time;
        }

        public unsafe double get_time_ms(devstruct dev, UInt32 addr) {
            double time = FXintf.wregRead(dev.regbase + addr);
            // The register holds time in sixteenths of a millisecond, with the low 4 bits as the
            // fraction. For example, a raw 0x35 (53) gives 53/16 = 3 plus 5/16, so 3.3125 ms.
            time = ((UInt32)time / 16) + ((UInt32)time % 16) / 16.0;

            return time;
        }

        //----------------------
        //   wait ms
        //----------------------
        public unsafe UInt32 wait_ms(devstruct dev, float wait_time = 0) {
            // This busy-waits on the hardware real-time counter without yielding the thread. A
            // wait_time of 0 returns at once.
            double start_time = get_time_ms(dev, REAL_TIME_ADDR);
            double actual_wait_time = 0;
            while (actual_wait_time < wait_time) {
                actual_wait_time = get_time_ms(dev, REAL_TIME_ADDR) - start_time;
            }
            return 0;
        }
        #endregion

        #region TE test feature
        //----------------------
        //    sink configuration
        //----------------------
        UInt32 check_sink_end(UInt32 sink_end_arg, UInt32 forever = 1) {
            // Any nonzero forever makes this a no-op returning 0. Only sink_end_arg 1 returns 1,
            // after sink_done.
            if (forever == 0) {
                if (sink_end_arg == 1) {
                    sink_done(0); return 1;
                } else if (sink_end_arg == 2) {
                    wait_key_in();
                } else if (sink_end_arg == 3) {
                    msg_trig_init(sink);
                }
            }
            return 0;
        }
        UInt32 sink_time_check(string rx_msg_name, UInt32 req_time, UInt32 real_time) {
            // check timing requirement
            if (req_time > 0 && real_time > req_time) {
                if (rx_msg_name == "AKE_Init") {
                    print_result(String.Format("Error(sink_time_check): AKE_Init has to be arrived in 10seconds\r\n"));
                    return Error_sink_test;
                } else if (rx_msg_name == "SKE_Send_Eks") {
                    print_result(String.Format("Error(sink_time_check): SKE_Send_Eks has to be arrived in 10seconds\r\n"));
                    return Error_sink_test;
                }
            }
            return 0;
        }

        /// <summary>
        /// Modified set for checking the input and DUT obtained KSV list are identical in each iteration.
        /// </summary>

        public void set_checkReceiverId_List(bool bchecked) {
            bCheckReceiverId_List = bchecked;
        }

        #region get_sink_otp / set_sink_otp
        public int get_sink_otp() {
            return sink_current_otp;
        }

        public void set_sink_otp(int otp) {
            sink_current_otp = otp;
        }
        #endregion
        public UInt32 sink_parameter_init() {
            TE_Status = 0;
            VideoStatus = 0;
            g_WriteAnCount = 0;
            //----------------------
            // CR 23283 needed by modified KSVreading
            // Time parameter
            //----------------------
            ReadBstatusTime = 0;
            ReadBcapsTime = 0;
            ReadKSVTime = 0;
            WriteAnTime = 0;
            WriteAksvTime = 0;
            WriteAinfoTime = 0;
            ReadBksvTime = 0;
            ReadR0pTime = 0;
            ReadR0p1stTime = 0;
            ReadRipTime = 0;
            DutVideoFlagTime = 0;
            TeHdmiModeTime = 0;
            DutEncEnTime = 0;
            DutEncDisTime = 0;
            ReadVpH0Time = 0;
            ReadVpH1Time = 0;
            ReadVpH2Time = 0;
            ReadVpH3Time = 0;
            ReadVpH4Time = 0;
            ReadPartVpTime = 0;

            PreviousWriteAksvTime = 0;
            WriteAksvTime1stTime = 0;

            PreviousReadR0pTime = 0;

            //----------------------
            // KSV List
            //----------------------
            ReadBstatusValue = 0;
            ReadBcapsValue = 0;
            ReadKSVValue = 0;
            WriteAnValue = 0;
            WriteAksvValue = 0;
            WriteAinfoValue = 0;
            ReadBksvValue = 0;
            ReadR0pValue = 0;
            ReadRipValue = 0;
            DutVideoFlagValue = 0;
            TeHdmiModeValue = 0;
            DutEncEnValue = 0;

            //----------------------
            // Partial KSV
            //----------------------
            ReadVpH0Value = 0;
            ReadVpH1Value = 0;
            ReadVpH2Value = 0;
            ReadVpH3Value = 0;
            ReadVpH4Value = 0;

            //----------------------
            // KSV scan
            //----------------------
            PreReadRipValue = 0;
            sink_PreCount = 0;
            g_WarningAsError = false;
            g_CheckingKSVlist = true;

            //----------------------
            // Reset RxTE
            //----------------------
            sink_WregWriteBit(RxCtrlRegAddr, reg_rxte_1_4_en_bit, reg_rxte_1_4_en_bit, 3);
            Thread.Sleep(5);
            //register reset
            sink_WregWriteBit(RxCtrlRegAddr, reg_rx_clk_cnt_rst_bit, reg_rx_clk_cnt_rst_bit, 3); Thread.Sleep(5); sink_WregWriteBit(RxCtrlRegAddr, reg_rx_clk_cnt_rst_bit, 0, 3);
            Thread.Sleep(5);
            sink_WregWriteBit(RxCtrlRegAddr, reg_ddc_event_fifo_rst_bit, reg_ddc_event_fifo_rst_bit, 3); Thread.Sleep(5); sink_WregWriteBit(RxCtrlRegAddr, reg_ddc_event_fifo_rst_bit, 0, 3);
            Thread.Sleep(5);
            sink_WregWriteBit(RxCtrlRegAddr, reg_t_dut_enc_en_rst_bit, reg_t_dut_enc_en_rst_bit, 3); Thread.Sleep(5); sink_WregWriteBit(RxCtrlRegAddr, reg_t_dut_enc_en_rst_bit, 0, 3);
            Thread.Sleep(5);
            sink_WregWriteBit(RxCtrlRegAddr, reg_t_dut_enc_dis_rst_bit, reg_t_dut_enc_dis_rst_bit, 3); Thread.Sleep(5); sink_WregWriteBit(RxCtrlRegAddr, reg_t_dut_enc_dis_rst_bit, 0, 3);
            Thread.Sleep(500);

            // Only the low nibble of the video status register is forced to 0xF. The upper 28 bits
            // are written back as read. The address is absolute, not offset by a device base.
            FXintf.wregWrite(VideoStatusAddr, ((FXintf.wregRead(VideoStatusAddr) & 0xFFFFFFF0) + 0xF));

            return 0;
        }
        /// <summary>
        /// sink information set + sink start
        /// </summary>
        public unsafe UInt32 sink_init(UInt32 bRepeater = 0, UInt32 otp_num = 0, UInt32 not_set_rx_ready = 0,
            UInt32 bDVI_Mode = 0, UInt32 bAccessRegDisable = 0) {
            if (g_verbose > 0) {
                print_log(String.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, ""));
            }
            reset_side_rx_cr();

            sink_current_otp = (int)otp_num;
            // sink_current_otp is recorded before configure_run receives the same otp number.
            configure_run(otp_num);
            if (g_config_verbose > 0) {
                print_log(String.Format("-- =================================================\r\n"));
            }
            // This waits 1 s on the sink's hardware clock after configure_run, before message
            // headers are cleared.
            wait_ms(sink, 1000); // 09/02/2014 increased 500 to 1000

            rx_msg_header_clear(sink);

            // key fixed feature
            if (g_rand_gen > 0) {
                // A fresh 8-byte Rrx comes from the OS cryptographic RNG only when g_rand_gen is
                // positive. Otherwise the Rrx already held is written unchanged.
                using (RNGCryptoServiceProvider RNG = new RNGCryptoServiceProvider()) {
                    RNG.GetBytes(Rrx);
                }
            }
            FXintf.AHB_write_array(sink.ahb_sel, Rrx_addr, 8, Rrx);
            // check_repeater reads bit 0 of byte 2 as the repeater flag, so this value advertises
            // a non-repeater.
            byte[] RxCaps = new byte[3] { 0x2, 0x0, 0x0 };
            FXintf.AHB_write_array(sink.ahb_sel, RxCaps_addr, 3, RxCaps);
            // ----------------------
            //   initialize TE info
            // ----------------------
            hdmi_disconnected(sink);
            print_log(">> TE has de-asserted HPD\r\n");

            trig_ddc(sink, 0);

            // --------------------------------------------------
            //   selection TE or repeater
            // --------------------------------------------------
            if (bRepeater == 0) {
                FXintf.wregWrite(KsvConfAddr, 0x0);
            }
            // --------------------------------------------------
            //   edid value set
            // --------------------------------------------------
            uint FIFO_CR_main = 0;
            uint WR_EN_only = 0;
            uint WR_EN = 0;
            uint EDID_ADDR_offset_bit = 0;
            uint EDID_DATA = 0;
            uint EDID_CR_addr = 0x824;
            // The 256-byte EDID is rewritten only when the monitor pattern or the DVI mode differs
            // from the last call. A pattern other than 0 or 1 writes nothing, but it is still
            // recorded as the last one.
            if (g_last_Monitor_Pattern != g_Monitor_Pattern || g_last_DVI_Mode != bDVI_Mode) {
                if (g_Monitor_Pattern == 1) {
                    if (bDVI_Mode == 0) {
                        for (uint i = 0; i < 256; i = i + 1) {
                            WR_EN = 0;
                            WR_EN_only = 1;
                            EDID_ADDR_offset_bit = i << 16;
                            EDID_DATA = g_Edid_720_576P50_HDMI[i];
                            // Each EDID byte goes out as two writes: first with WR_EN clear to
                            // present the address and data, then again with WR_EN set. Word
                            // layout: bit 31 WR_EN, bit 30 WR_EN_only, bit 29 FIFO_CR_main, the
                            // byte index from bit 16, and the data in the low byte. For index 5
                            // and data 0x3C, the words are 0x4005003C and then 0xC005003C.
                            FXintf.wregWrite(EDID_CR_addr, (WR_EN << 31) + (WR_EN_only << 30) + (FIFO_CR_main << 29) + EDID_ADDR_offset_bit + EDID_DATA);
                            WR_EN = 1;
                            FXintf.wregWrite(EDID_CR_addr, (WR_EN << 31) + (WR_EN_only << 30) + (FIFO_CR_main << 29) + EDID_ADDR_offset_bit + EDID_DATA);
                        }
                    } else {
                        for (uint i = 0; i < 256; i = i + 1) {
                            WR_EN = 0;
                            WR_EN_only = 1;
                            EDID_ADDR_offset_bit = i << 16;
                            EDID_DATA = g_Edid_720_576P50_DVI[i];
                            FXintf.wregWrite(EDID_CR_addr, (WR_EN << 31) + (WR_EN_only << 30) + (FIFO_CR_main << 29) + EDID_ADDR_offset_bit + EDID_DATA);
                            WR_EN = 1;
                            FXintf.wregWrite(EDID_CR_addr, (WR_EN << 31) + (WR_EN_only << 30) + (FIFO_CR_main << 29) + EDID_ADDR_offset_bit + EDID_DATA);
                        }
                    }
                } else if (g_Monitor_Pattern == 0) {
                    if (bDVI_Mode == 0) {
                        for (uint i = 0; i < 256; i = i + 1) {
                            WR_EN = 0;
                            WR_EN_only = 1;
                            EDID_ADDR_offset_bit = i << 16;
                            EDID_DATA = g_Edid_720_480P60_HDMI[i];
                            FXintf.wregWrite(EDID_CR_addr, (WR_EN << 31) + (WR_EN_only << 30) + (FIFO_CR_main << 29) + EDID_ADDR_offset_bit + EDID_DATA);
                            WR_EN = 1;
                            FXintf.wregWrite(EDID_CR_addr, (WR_EN << 31) + (WR_EN_only << 30) + (FIFO_CR_main << 29) + EDID_ADDR_offset_bit + EDID_DATA);
                        }
                    } else {
                        for (uint i = 0; i < 256; i = i + 1) {
                            WR_EN = 0;
                            WR_EN_only = 1;
                            EDID_ADDR_offset_bit = i << 16;
                            EDID_DATA = g_Edid_720_480P60_DVI[i];
                            FXintf.wregWrite(EDID_CR_addr, (WR_EN << 31) + (WR_EN_only << 30) + (FIFO_CR_main << 29) + EDID_ADDR_offset_bit + EDID_DATA);
                            WR_EN = 1;
                            FXintf.wregWrite(EDID_CR_addr, (WR_EN << 31) + (WR_EN_only << 30) + (FIFO_CR_main << 29) + EDID_ADDR_offset_bit + EDID_DATA);
                        }
                    }
                }
                g_last_Monitor_Pattern = g_Monitor_Pattern;
                g_last_DVI_Mode = bDVI_Mode;
            }
            // This final write clears WR_EN_only and sets FIFO_CR_main. WR_EN, the address and the
            // data keep their values from the loop. With no rewrite the word is 0x20000000. After
            // a rewrite it is 0xA0FF0000 plus the last byte.
            WR_EN_only = 0;
            FIFO_CR_main = 1;
            FXintf.wregWrite(EDID_CR_addr, (WR_EN << 31) + (WR_EN_only << 30) + (FIFO_CR_main << 29) + EDID_ADDR_offset_bit + EDID_DATA);

            // sink information clear
            KSVReading = false;

            g_set_ksv_ready_done = false;
            //----------------------
            //   TE Status reset
            //----------------------
            TE_Status = (TE_Status & (~(ReadR0pDetected_Bit | ReadRipDetected_Bit | WriteAksvDetected_Bit | ReadVpH0Detected_Bit | ReadVpH1Detected_Bit |
            ReadVpH2Detected_Bit | ReadVpH3Detected_Bit | ReadVpH4Detected_Bit | ReadPartVpDetected_Bit)));

            // --------------------------------------------------
            //  HDCP engine port disable (Use in ALDEC simulation)
            // --------------------------------------------------
            if (bAccessRegDisable > 0) {
                sink_WregWriteBit(RxCtrlRegAddr, reg_rxte_hdcp_port_dis_bit, reg_rxte_hdcp_port_dis_bit, 3);
                sink_WregWriteBit(RxCtrlRegAddr, reg_ddc_event_capture_all, reg_ddc_event_capture_all, 3);
            } else {
                sink_WregWriteBit(RxCtrlRegAddr, reg_rxte_hdcp_port_dis_bit, 0, 3);
                sink_WregWriteBit(RxCtrlRegAddr, reg_ddc_event_capture_all, 0, 3);
            }

            // A nonzero not_set_rx_ready makes hdmi_connected skip signalling rx ready to the
            // other side.
            hdmi_connected(sink, (int)not_set_rx_ready);
            print_log(">> TE has asserted HPD\r\n");

            return 0;
        }
        private unsafe UInt32 sink_done(UInt32 error = 0) {
            if (g_verbose > 0) {
                print_log(String.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, "")); // 01/06/2014 show
            }
            trig_ddc(sink, 0);
            print_error(error);
            return error;
        }
        #endregion
#endif
        //----------------------
        //    HDMI connect & disconnect
        //----------------------
        /// <summary>
        /// Use_RTLHPD != 0 follows hdmi_disconnected(dev, 1), whose hardware-timed HPD pulse has
        /// already set the connected bit; wait_hpd_gap = 0 skips waiting out the HPD low time.
        /// </summary>
        public unsafe UInt32 hdmi_connected(devstruct dev, int not_set_rx_ready = 0, UInt32 wait_hpd_gap = 1, UInt32 Use_RTLHPD = 0) {
            // The encryption-clear pulse, the HPD gap wait, the FIFO init, rx ready and the
            // connect bit all run only when the connected bit is currently clear, or after an RTL HPD pulse.
            if (Use_RTLHPD != 0 || ((FXintf.wregRead(dev.regbase + C_RADDR) >> CR_HDMI_CONNECTED) & 0x1) == 0) { // only run first 3 steps if wasn't connected.

                // CR 20984
                if (g_HDCP_EN_CLR == 1) {
                    FXintf.wregWrite(dev.regbase + C_RADDR, SET | 1U << CR_HDCP_ENCRYPT_EN_CLR);
                }

                //temporary code for changing HPD time < 40ms
                g_HpdGapTime = System.DateTime.Now.Ticks / 10000 - g_HpdGapTime;
                if (wait_hpd_gap != 0 && g_HpdGapTime < 0)
                    wait_ms(dev, g_HPD_time);
                else if (wait_hpd_gap != 0 && g_HpdGapTime < g_HPD_time)
                    wait_ms(dev, g_HPD_time - ((int)g_HpdGapTime)); //temporary code

                // CR 20984
                if (g_HDCP_EN_CLR == 1) {
                    FXintf.wregWrite(dev.regbase + C_RADDR, RESET | 1U << CR_HDCP_ENCRYPT_EN_CLR);
                }

                ddc_rx_fifo_init(dev);
                if (not_set_rx_ready == 0) {
                    set_side_rx_ready();
                }
                FXintf.wregWrite(dev.regbase + C_RADDR, SET | 1U << CR_HDMI_CONNECTED);
            }
            // This runs on every call, even when already connected, so TE_Status and all captured
            // times and values are zeroed each time.
#if !HDCP2X
            sink_parameter_init();
#endif
            return 0;
        }

        public unsafe UInt32 hdmi_disconnected(devstruct dev, UInt32 Use_RTLHPD = 0) {
            // The timestamp is taken before any register write. hdmi_connected measures the HPD
            // low time from this point.
            g_HpdGapTime = System.DateTime.Now.Ticks / 10000;
            // In the RTL path, hardware times the HPD pulse. Register 0x70 gets CLKA_freq times
            // g_HPD_time clock counts, the toggle bit is cleared and then set to start the pulse,
            // and the connected bit is set afterwards.
            if (Use_RTLHPD != 0) {
                FXintf.wregWrite(dev.regbase + 0x70, CLKA_freq * g_HPD_time);  // 70ms := 7000000kHz, 75MHz := 0x047868c0, 120ms := 0x07735940, 150ms := 0x08f0d180
                FXintf.wregWrite(dev.regbase + C_RADDR, RESET | 1U << CR_HDMI_CONNECT_TOGGLE);  //#1
                FXintf.wregWrite(dev.regbase + C_RADDR, SET | 1U << CR_HDMI_CONNECT_TOGGLE);  //#2
                FXintf.wregWrite(dev.regbase + C_RADDR, SET | 1U << CR_HDMI_CONNECTED);  //#3
            } else {
                // In the software path, the connected bit is cleared first. Register 0x70 gets
                // CLKA_freq only, and the toggle bit is then cleared and set.
                FXintf.wregWrite(dev.regbase + C_RADDR, RESET | 1U << CR_HDMI_CONNECTED);
                FXintf.wregWrite(dev.regbase + 0x70, CLKA_freq); // 70ms := 7000000kHz, 75MHz := 0x047868c0, 120ms := 0x07735940, 150ms := 0x08f0d180
                FXintf.wregWrite(dev.regbase + C_RADDR, RESET | 1U << CR_HDMI_CONNECT_TOGGLE);  //#1
                FXintf.wregWrite(dev.regbase + C_RADDR, SET | 1U << CR_HDMI_CONNECT_TOGGLE);  //#2
            }
            if (RXMSGID_BUF_USE != 0) {
                rx_msg_buf_init(dev);
            }
            return 0;
        }

        public UInt32 SetHpd(UInt32 HpdValue) { // used for japan party test
            if (HpdValue == 0) {
                // This uses the fixed base 0x3000 rather than a device's regbase, and only the
                // connected bit is changed.
                FXintf.wregWrite(0x3000 + C_RADDR, RESET | 1U << CR_HDMI_CONNECTED);  //#3
            } else {
                FXintf.wregWrite(0x3000 + C_RADDR, SET | 1U << CR_HDMI_CONNECTED);  //#3
            }
            return 0;
        }

        //----------------------
        //   HDCP encryption enable & disable
        //----------------------
        public unsafe UInt32 hdcp_enable(devstruct dev, UInt32 wait_time = 0) {
            if (wait_time != 0) wait_ms(dev, wait_time);
            // The frame counter is zeroed before the cipher enable bit is set, so counting starts
            // from the enable.
            FXintf.wregWrite(dev.regbase + AES_NEW_FRAME_CNT_ADDR, 0x0);
            FXintf.wregWrite(dev.regbase + C_RADDR, SET | 1U << CR_HDCP_CIPHER_EN);

            //InfoFrame
            UInt32 Read_regval = FXintf.wregRead(0x00000723);
            // Bit 1 of register 0x723 is set here and cleared again in hdcp_disable, with the
            // other bits kept.
            FXintf.wregWrite(0x00000723, Read_regval | (0x00000001 << 1));

            print_log(String.Format("{0,-4}HDCP encryption was enabled\r\n", ""));
            return 0;
        }

        public unsafe UInt32 hdcp_disable(devstruct dev) {
            if (g_verbose > 0) {
                print_log(String.Format("{2,-4}{0}::{1}\r\n", dev.DevName, MethodBase.GetCurrentMethod().Name, ""));
            }
            FXintf.wregWrite(dev.regbase + C_RADDR, RESET | 1U << CR_HDCP_CIPHER_EN);

            //InfoFrame
            UInt32 Read_regval = FXintf.wregRead(0x00000723);
            FXintf.wregWrite(0x00000723, Read_regval & (0xFFFFFFFD));

            print_log(String.Format("{0,-4}HDCP encryption was disabled\r\n", ""));

            //Reset Audio Part
            FXintf.wregWrite(0x00000800, FXintf.wregRead(0x00000800) | 0x3);
            return 0;
        }


        //--------------------------------------
        //  hdcp engine reauthentication
        //--------------------------------------
        public unsafe UInt32 hdcp_set_REAUTH_REQ(devstruct dev) {
            if (g_verbose > 0) {
                print_log(String.Format("{2,-4}{0}::{1}\r\n", dev.DevName, MethodBase.GetCurrentMethod().Name, ""));
            }
            FXintf.wregWrite(dev.regbase + C_RADDR, SET | 1U << CR_REAUTH_REQ);
            return 0;
        }
        public unsafe UInt32 hdcp_reset_REAUTH_REQ(devstruct dev) {
            FXintf.wregWrite(dev.regbase + C_RADDR, RESET | 1U << CR_REAUTH_REQ);
            return 0;
        }

        public unsafe UInt32 sink_hdmi_disconnected() {
            hdmi_disconnected(sink);
            return 0;
        }


        //----------------------
        //    HDMI connect TimeOut & condition check
        //----------------------
        public unsafe UInt32 wait_hdmi_connected(devstruct dev, int time_out = 0) {
            if (g_verbose > 0) {
                print_log(String.Format("{2,-4}{0}::{1}\r\n", dev.DevName, MethodBase.GetCurrentMethod().Name, ""));
            }

            double start_time = get_time_ms(dev, REAL_TIME_ADDR);
            // wait until HDMI connected
            while (((FXintf.wregRead(dev.regbase + S_RADDR) >> SR_HDMI_CONNECTED) & 0x1) == 0) {

                // A time_out of 0 or less polls forever until the connected bit is set.
                if (time_out > 0 && ((get_time_ms(dev, REAL_TIME_ADDR) - start_time) > (double)time_out)) {
                    print_result(String.Format("Error: (Time out) HDMI has to be connected within {0} ms (Ref-2C-1)\r\n", time_out));
                    return Error_hdmi_connected;
                }
            }
            return 0;
        }
        public unsafe UInt32 wait_hdmi_disconnected(devstruct dev, int time_out, UInt32 check_rx_done_flag = 0) {
            if (g_verbose > 0) {
                print_log(String.Format("{2,-4}{0}::{1}\r\n", dev.DevName, MethodBase.GetCurrentMethod().Name, ""));
            }

            double start_time = get_time_ms(dev, REAL_TIME_ADDR);
            // wait until HDMI disconnected
            while (check_hdmi_connected(dev) == 1) {
                if (time_out > 0 && ((get_time_ms(dev, REAL_TIME_ADDR) - start_time) > (double)time_out)) {
                    print_result(String.Format("Error: (Time out) HDMI has to be dis-connected within {0} ms\r\n", time_out));
                    return Error_hdmi_disconnected;
                }
                // The rx done flag aborts the wait only when check_rx_done_flag is 1 and g_mode is
                // "source".
                if (check_rx_done_flag == 1 && g_mode == "source") {
                    if (check_side_rx_done() != 0) {
                        print_log(String.Format("{0,-4}External Rx done flag asserted\n", ""));
                        return Error_rx_done_flag;
                    }
                }
            }
            // Encryption is turned off and the message headers are cleared only after a successful
            // disconnect, not on timeout or on the rx done abort.
            hdcp_disable(dev);
            // to neglect duplicated reauthentication
            rx_msg_header_clear(dev);

            return 0;
        }

        public unsafe UInt32 check_hdmi_connected(devstruct dev) {
            UInt32 rd_data;
            rd_data = FXintf.wregRead(dev.regbase + S_RADDR);
            return (rd_data >> SR_HDMI_CONNECTED) & 0x1;
        }

        public unsafe UInt32 check_reauth_req(devstruct dev) {
            uint rd_data;
            rd_data = FXintf.wregRead(dev.regbase + S_RADDR);
            return (rd_data >> SR_REAUTH_REQ) & 0x1;
        }

        //------------------------
        //  check hdmi video
        //------------------------
        public unsafe UInt32 check_hdmi_video_running(string dir, devstruct dev, UInt32 time_out = 0) {
            if (((FXintf.wregRead(dev.regbase + S_RADDR) >> SR_VIDEO_TIMING_DETECT) & 0x1) == 0) {
                print_result(String.Format("Warning: Video has to be running (Ref-1A-2)\r\n"));
                return (Error_video_running);
            }
            return 0;
        }

        //------------------------
        //  check hdmi hdcp disable
        //------------------------
        public unsafe UInt32 check_hdcp_disable(string dir, devstruct dev, UInt32 time_out = 30, UInt32 delay_log = 0) {
            return 0;
        }
        //------------------------
        //  check hdmi hdcp enable
        //------------------------
        public unsafe UInt32 check_hdcp_enable(devstruct dev, int min_time = 200, int max_time = 250) {
            double start_time = get_time_ms(dev, REAL_TIME_ADDR);
            // With max_time 0, the call fails at once unless encryption is already on.
            while (((FXintf.wregRead(dev.regbase + S_RADDR) >> SR_HDCP_ENCRYPT_EN) & 0x1) == 0) {
                if (max_time != 0) {
                    if ((get_time_ms(dev, REAL_TIME_ADDR) - start_time > (double)max_time) && max_time != 0) {
                        print_result(String.Format("Error: (Time out) HDCP is not enabled\r\n"));
                        return (Error_hdcp_enable);
                    }
                } else {
                    print_result(String.Format("Error: DUT has to enable HDCP Encryption (Ref-1B-1)\r\n"));
                    return (Error_hdcp_enable);
                }
            }

            // The measured time runs from the current message's start to the hardware-stamped
            // encryption enable.
            double transmit_time = (get_time_ms(dev, MSG_HDCP_EN_TIME_ADDR) - (get_time_ms(dev, MSG_CUR_MSG_STIME_ADDR)));

            // The window check is skipped if either bound is 0.
            if ((transmit_time < min_time || transmit_time > max_time) && (min_time != 0 && max_time != 0)) {
                print_result(String.Format("Error: HDCP encryption has to be enabled({0}ms) between {1}ms and {2}ms (Ref-1A-6)\r\n", transmit_time, min_time, max_time));
                return (Error_hdcp_enable);
            }
            return 0;
        }
        //------------------------
        //  check Repeater
        //------------------------
        public unsafe UInt32 check_repeater(string dir, devstruct dev, UInt32 time_out = 0) {
            UInt32 rd_data;
            rd_data = (FXintf.wregRead(dev.regbase + RX_SIDE_INFO) >> RSI_REPEATER) & 0x1;
            // This is the repeater flag written into RxCaps, compared with the one the hardware
            // reports. Any mismatch is an error.
            UInt32 rd_data2 = FXintf.AHBReadByte(dev.ahb_sel, RxCaps_addr + 2) & 0x1;

            if (rd_data != rd_data2) {
                print_result(String.Format("Error(Ref-2C-3): HDCP REPATER has to be 'FALSE'\r\n"));
                return Error_check_repeater;
            }
            return 0;
        }

        //----------------------
        //  check r8051 txmsg done
        //----------------------
        unsafe UInt32 check_r8051_txmsg_done(devstruct dev, UInt32 msg_id, UInt32 not_clr = 0) {
            UInt32 temp;
            while (((temp = FXintf.wregRead(dev.regbase + R8051_TXMSG_DONE)) >> (int)msg_id & 1) == 0) ;
            if (not_clr == 0) {
                temp &= ~((UInt32)1 << (int)msg_id);
                FXintf.wregWrite(dev.regbase + R8051_TXMSG_DONE, temp);
            }
            return 0;
        }

        //----------------------
        //   side function
        //----------------------
        public UInt32 ftn_wait_connected() {
            UInt32 error;
            if (g_verbose > 0) {
                print_log(String.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, "")); // 01/06/2014 show
            }

            error = wait_hdmi_connected(source);
            return error;
        }
        /// <summary>
        /// rx disconnect
        /// </summary>
        /// <param name="check_rx_done_flag"></param>
        /// <returns></returns>
        public UInt32 ftn_wait_disconnected(UInt32 check_rx_done_flag = 0) {
            UInt32 error;
            if (g_verbose > 0) {
                print_log(String.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, "")); // 01/06/2014 show
            }
           
            error = wait_hdmi_disconnected(source, (int)g_time_out, check_rx_done_flag);
            return error;
        }

        public UInt32 ftn_wait_sink_ready_disconnected() {
            UInt32 error;
            if (g_verbose > 0) {
                print_log(String.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, "")); // 01/06/2014 show
            }

            if ((error = ftn_wait_sink_ready()) != 0) return error;
            error = wait_hdmi_disconnected(source, (int)g_time_out);
            return error;
        }

        public UInt32 set_side_rx_done() {
            if (g_verbose > 0) {
                print_log(String.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, "")); // 01/06/2014 show
            }
            FXintf.wregWrite(extsource.regbase + SIDE_INFO_CR, SET | 1U << SIC_RX_DONE);
            return 0;
        }

        public UInt32 set_side_rx_ready() {
            if (g_verbose > 0) {
                print_log(String.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, "")); // 01/06/2014 show
            }
            FXintf.wregWrite(extsource.regbase + SIDE_INFO_CR, SET | 1U << SIC_RX_READY);
            return 0;
        }

        public UInt32 set_side_tx_ready() {
            if (g_verbose > 0) {
                print_log(String.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, "")); // 01/06/2014 show
            }
            FXintf.wregWrite(source.regbase + SIDE_INFO_CR, SET | 1U << SIC_TX_READY);
            return 0;
        }

        public UInt32 reset_side_cr() {
            if (g_verbose > 0) {
                print_log(String.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, "")); // 01/06/2014 show
            }

            // The mask covers bits 0 to 30, so every side info control bit is cleared at once.
            FXintf.wregWrite(source.regbase + SIDE_INFO_CR, RESET | 0x7FFFFFFF); //initialization at first
            return 0;
        }

        public UInt32 reset_side_rx_ready() {
            if (g_verbose > 0) {
                print_log(String.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, "")); // 01/06/2014 show
            }

            FXintf.wregWrite(source.regbase + SIDE_INFO_CR, RESET | 1U << SIC_RX_READY);
            return 0;
        }

        public UInt32 reset_side_rx_cr() {
            if (g_verbose > 0) {
                print_log(String.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, "")); // 01/06/2014 show
            }

            // Only the rx done and rx ready bits are cleared, and on the extsource base.
            FXintf.wregWrite(extsource.regbase + SIDE_INFO_CR, RESET | (1U << SIC_RX_DONE) | (1U << SIC_RX_READY));
            return 0;
        }

        public UInt32 side_rx_info_set(string excel_file_name, UInt32 otp_num = 0, UInt32 init_call = 1) {
            if (g_verbose > 0) {
                print_log(String.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, "")); // 01/06/2014 show
            }

            FXintf.wregWrite(extsource.regbase + RX_SIDE_INFO, otp_num);
            return 0;
        }
        private UInt32 ftn_reset_side_info() {
            if (g_verbose > 0) {
                print_log(String.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, "")); // 01/06/2014 show
            }
            FXintf.wregWrite(source.regbase + RX_SIDE_INFO, 0x0);
            return 0;
        }

        public UInt32 check_side_rx_done() {

            return (FXintf.wregRead(source.regbase + SIDE_INFO_CR) >> SIC_RX_DONE) & 0x1;

        }
        public UInt32 check_side_rx_ready() {

            return (FXintf.wregRead(source.regbase + SIDE_INFO_CR) >> SIC_RX_READY) & 0x1;

        }

        public UInt32 check_side_tx_ready() {
            return 0;

        }

        public UInt32 wait_side_rx_done_clear() {
            double start_time = get_time_ms(sink, REAL_TIME_ADDR);
            while ((FXintf.wregRead(extsource.regbase + SIDE_INFO_CR) >> SIC_RX_DONE & 1) == 1) {
                // After 15 s on the sink's clock, this logs an error and returns Error_time_check.
                if (get_time_ms(sink, REAL_TIME_ADDR) - start_time > 15000) {
                    print_result(String.Format("Error: (Time out){0} ({1})\r\n", MethodBase.GetCurrentMethod().Name, 15000));
                    return Error_time_check;
                }
            }
            return 0;
        }

        public UInt32 side_rx_done() {
            set_side_rx_done();
            return wait_side_rx_done_clear();
        }

        public UInt32 ftn_wait_sink_ready() {
            UInt32 error = 0;
            if (g_verbose > 0) {
                print_log(String.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, "")); // 01/06/2014 show
            }

            double start_time = get_time_ms(source, REAL_TIME_ADDR);
            while (check_side_rx_ready() == 0) {
                // After 20 s, this gives Error_sink_test. On success, rx ready is cleared, so each
                // ready is consumed once.
                if ((get_time_ms(source, REAL_TIME_ADDR) - start_time) > (double)20000) {
                    print_result(String.Format("Error: (Time out){0} ({1})\r\n", MethodBase.GetCurrentMethod().Name, 20000));
                    error = Error_sink_test;
                    return error;
                }
            }
            reset_side_rx_ready();
            return error;
        }

        public UInt32 ftn_check_sink_done() {

            return check_side_rx_done();
        }

        /// <summary>
        /// main check function
        ///  wait 20s
        /// </summary>
        public UInt32 ftn_wait_sink_done(UInt32 check_reauth_hpd = 0) {
            if (g_verbose > 0) {
                print_log(String.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, ""));
            }

            double start_time = get_time_ms(source, REAL_TIME_ADDR);
            while (check_side_rx_done() == 0) {
                // With check_reauth_hpd 1, both a reauthentication request and the loss of HPD end
                // the wait with Error_hdmi_disconnected.
                if (check_reauth_hpd == 1) {
                    if (check_reauth_req(source) == 1) {
                        print_result(String.Format("HDMI REAUTH_REQ bit is set!!\r\n"));
                        return Error_hdmi_disconnected;
                    }
                    if (check_hdmi_connected(source) == 0) {
                        print_result(String.Format("HDMI disconnected!!\r\n"));
                        return Error_hdmi_disconnected;
                    }
                }
                // After 20 s, this gives Error_time_check rather than a sink error.
                if ((get_time_ms(source, REAL_TIME_ADDR) - start_time) > (double)20000) {
                    print_result(String.Format("Error: (Time out){0} ({1})\r\n", MethodBase.GetCurrentMethod().Name, 20000));
                    return Error_time_check;
                }
            }
            return 0;
        }

        public UInt32 ftn_wait_sink_done_reauth(devstruct dev) {
            UInt32 error = 0;
            if (g_verbose > 0) {
                print_log(String.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, "")); // 01/06/2014 show
            }

            // The side info control is reset only when the sink reports done without reauth or
            // disconnect.
            if ((error = ftn_wait_sink_done(1)) != 0) {
                return error; //re-authentication request
            } else {
                reset_side_cr();
                return 0;
            }
        }

        public UInt32 Disconnect(string dir, devstruct dev, UInt32 time = 0) {
            if (g_verbose > 0) {
                print_log(String.Format("{4,-4}{0}{1}{2}::{3}\r\n", dev.DevName, (dir == "tx" ? "." : "<-"), dir, MethodBase.GetCurrentMethod().Name, ""));
            }
            UInt32 error = 0;
            //----------------------
            //   hdmi disconnected
            //----------------------
            if (dir == "tx") {
                hdmi_disconnected(dev);
            } else if (dir == "rx") {
                error = wait_hdmi_disconnected(dev, (int)time);
            }
            return error;
        }
    }
}
