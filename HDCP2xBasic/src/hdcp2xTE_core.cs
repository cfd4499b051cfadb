/*
 * Brings up and drives the two test-engine device blocks, source and sink, through FXintf register
 * and AHB writes, with the global g_mode choosing which side is active. init enables one engine
 * and disables the other, and records the offset between the host clock and that engine's timer.
 * It then resets each block and writes the packed message and constant buffer bases into it.
 * re_init repeats that setup for the active block only. configure_run resets the per-run state and
 * loads key material, and the timing helpers decode the hardware timer for waits and limit checks.
 * The ftn_ helpers chain source-side authentication and repeater message steps, returning the
 * first nonzero result code they get.
 */
using System;
using System.Threading;
using System.Collections;
using System.Reflection;
using System.Linq;
namespace HDCP2xBasic
{
    public partial class hdcp2xTE_core
    {
        #region "init functions - start"
        /// <summary>
        /// Full bring-up, run once before a test. Only the active side's engine is enabled and
        /// timed, but both source and sink get the reset and buffer-base writes. The source-mode,
        /// non-HDMI case also needs titan_configure to succeed. Any g_mode other than "source" or
        /// "sink" skips the timer block, so sys_tick and real_tick stay 0 and g_TimerDiff ends up
        /// 0.
        /// </summary>
        public uint init(string excel_file_name)
        {
            if (g_verbose != 0)
                print_log(String.Format("{1,-4}{0}\r\n",MethodBase.GetCurrentMethod().Name,""));

            // These start at 0 so the subtraction below is defined for every mode. g_GapTime is
            // cleared here, so Set_GapTime only has an effect if called after init.
            double sys_tick = 0, real_tick = 0;
            g_TimerDiff = 0;
            g_GapTime = 0;
            if (g_mode == "source")
            {
                // Exactly one engine is left enabled: source here, sink in the other branch.
                enable_te(source);
                disable_te(sink);
                // The timer is initialised before it is read, so real_tick is taken from a freshly
                // started counter and is directly comparable with the host time captured next.
                timer_init(source);
                real_tick = get_time_ms(source,REAL_TIME_ADDR);
                // DateTime ticks are 100 ns units, so dividing by 10000 gives whole milliseconds,
                // matching the millisecond scale that get_time_ms returns.
                sys_tick = DateTime.Now.Ticks / 10000;
                print_log(String.Format("System Timer:{0}ms\r\n", sys_tick));
                print_log(String.Format("source TE RTL Timer:{0}ms\r\n", real_tick));
            }
            else if (g_mode == "sink")
            {
                disable_te(source);
                enable_te(sink);
                if (g_DEVICE != "HDMI")
                {
                    // Non-HDMI devices need this extra sink setup before the timer is started.
                    sink_init("", 0, 1);
                }
                timer_init(sink);
                real_tick = get_time_ms(sink,REAL_TIME_ADDR);
                sys_tick = DateTime.Now.Ticks / 10000;
                print_log(String.Format("System Timer:{0}ms\r\n", sys_tick));
                print_log(String.Format("sink TE RTL Timer:{0}ms\r\n", real_tick));
                // g_Edid_Initialized is set true right after the call and never cleared in this
                // method, so later init calls in sink mode skip edid_init.
                if (g_Edid_Initialized == false)
                {
                    edid_init();
                    g_Edid_Initialized = true;
                }
            }
            // Host milliseconds minus engine milliseconds. For example, a host time of 500000 ms
            // and an engine time of 120.5 ms give 499879.5. Adding this to an engine timestamp
            // converts it to host time, and Get_TimerDiff exposes the value.
            g_TimerDiff = sys_tick - real_tick;

            // The following block runs whatever the mode, so the inactive side is also left in a
            // reset, known state.
            devstruct dev = source;
            if (RXMSGID_BUF_USE != 0)
            {
                rx_msg_buf_init(dev);
            }
            // reset RISC and clear message buf for source
            FXintf.wregWrite(dev.regbase + C_RADDR, RESET | ((byte)(1) << TRIG_AUTO_CLEAR_EN));
            for (int i = 0; i < SUPPORTED_MSG_KIND.Count(); i++)
            {
                // Each message kind's base is masked to its low 13 bits and written into both
                // 16-bit halves of one word. For example, a base of 0x0400 yields 0x04000400.
                FXintf.wregWrite(dev.regbase + MSG_REGBASE_ADDR[SUPPORTED_MSG_KIND[i]], ((msg_base_addr[SUPPORTED_MSG_KIND[i]] & 8191) << 16) + (msg_base_addr[SUPPORTED_MSG_KIND[i]] & 8191));
            }
            // Each constant word packs two buffer addresses: the first in bits 0-15 and the second
            // in bits 16-31, each masked to 13 bits. For example, 0x100 and 0x200 pack to
            // 0x02000100. The words sit 4 bytes apart, and the last word at offset 40 carries a
            // single address in its low half.
            FXintf.AHBWrite(dev.ahb_sel, Const_addr, ((dkey0_addr & 8191) + ((Rrx_addr & 8191) << 16)));
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 4, ((Rn_addr & 8191) + ((DCPkpub_addr & 8191) << 16)));
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 8, ((Receiver_ID_addr & 8191) + ((RxInfo_addr & 8191) << 16)));
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 12, ((Seq_num_V_addr & 8191) + ((K_addr & 8191) << 16)));
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 16, ((L_prime_addr & 8191) + ((Seq_num_M_addr & 8191) << 16)));
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 20, ((RepeaterAuth_Stream_ID_Type_addr & 8191) + ((M_prime_addr & 8191) << 16)));
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 24, ((tmp_n_addr & 8191) + ((tmp_e_addr & 8191) << 16)));
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 28, ((tmp_M_addr & 8191) + ((tmp_addr & 8191) << 16)));
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 32, ((res_addr & 8191) + ((hmac_tmp_addr & 8191) << 16)));
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 36, ((hmac_key_tmp_addr & 8191) + ((hmac_result_addr & 8191) << 16)));
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 40, (hmac_buf_tmp_addr & 8191));

            // The sink block gets the same reset and buffer layout as the source block above, so
            // both sides share one address map.
            dev = sink;
            if (RXMSGID_BUF_USE != 0)
            {
                rx_msg_buf_init(dev);
            }
            // reset RISC and clear message buf for sink
            FXintf.wregWrite(dev.regbase + C_RADDR, RESET | ((byte)(1) << TRIG_AUTO_CLEAR_EN));
            for (int i = 0; i < SUPPORTED_MSG_KIND.Count(); i++)
            {
                FXintf.wregWrite(dev.regbase + MSG_REGBASE_ADDR[SUPPORTED_MSG_KIND[i]], ((msg_base_addr[SUPPORTED_MSG_KIND[i]] & 8191) << 16) + (msg_base_addr[SUPPORTED_MSG_KIND[i]] & 8191));
            }
            FXintf.AHBWrite(dev.ahb_sel, Const_addr, ((dkey0_addr & 8191) + ((Rrx_addr & 8191) << 16)));
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 4, ((Rn_addr & 8191) + ((DCPkpub_addr & 8191) << 16)));
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 8, ((Receiver_ID_addr & 8191) + ((RxInfo_addr & 8191) << 16)));
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 12, ((Seq_num_V_addr & 8191) + ((K_addr & 8191) << 16)));
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 16, ((L_prime_addr & 8191) + ((Seq_num_M_addr & 8191) << 16)));
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 20, ((RepeaterAuth_Stream_ID_Type_addr & 8191) + ((M_prime_addr & 8191) << 16)));
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 24, ((tmp_n_addr & 8191) + ((tmp_e_addr & 8191) << 16)));
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 28, ((tmp_M_addr & 8191) + ((tmp_addr & 8191) << 16)));
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 32, ((res_addr & 8191) + ((hmac_tmp_addr & 8191) << 16)));
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 36, ((hmac_key_tmp_addr & 8191) + ((hmac_result_addr & 8191) << 16)));
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 40, (hmac_buf_tmp_addr & 8191));

            // titan_configure runs only after both blocks are set up. A nonzero result is returned
            // unchanged as init's error code. On success, init waits 100 ms measured on the source
            // engine timer.
            if (g_mode == "source" && g_DEVICE != "HDMI")
            {
                uint rst = titan_configure();
                if (rst != 0)
                    return rst;
                else
                    wait_ms(source, 100);
            }

            return 0;
        }
        /// <summary>
        /// Repeats the reset and buffer-base programming of init for the active side only. The
        /// device is the source when g_mode is "source" and the sink in every other case. The
        /// enable bits, timer offset, EDID and titan configuration are left as they were. It always
        /// returns 0.
        /// </summary>
        public uint re_init()
        {
            if (g_verbose != 0)
                print_log(String.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, ""));

            devstruct dev = dump;
            // dev starts as dump but is always overwritten here, so dump is never the target of
            // the writes below.
            if (g_mode == "source") dev = source; else dev = sink;
            if (RXMSGID_BUF_USE != 0)
            {
                rx_msg_buf_init(dev);
            }
            // reset RISC and clear message buf
            FXintf.wregWrite(dev.regbase + C_RADDR, RESET | ((byte)(1) << TRIG_AUTO_CLEAR_EN));
            for (int i = 0; i < SUPPORTED_MSG_KIND.Count(); i++)
            {
                FXintf.wregWrite(dev.regbase + MSG_REGBASE_ADDR[SUPPORTED_MSG_KIND[i]], ((msg_base_addr[SUPPORTED_MSG_KIND[i]] & 8191) << 16) + (msg_base_addr[SUPPORTED_MSG_KIND[i]] & 8191));
            }
            FXintf.AHBWrite(dev.ahb_sel, Const_addr, ((dkey0_addr & 8191) + ((Rrx_addr & 8191) << 16)));
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 4, ((Rn_addr & 8191) + ((DCPkpub_addr & 8191) << 16)));
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 8, ((Receiver_ID_addr & 8191) + ((RxInfo_addr & 8191) << 16)));
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 12, ((Seq_num_V_addr & 8191) + ((K_addr & 8191) << 16)));
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 16, ((L_prime_addr & 8191) + ((Seq_num_M_addr & 8191) << 16)));
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 20, ((RepeaterAuth_Stream_ID_Type_addr & 8191) + ((M_prime_addr & 8191) << 16)));
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 24, ((tmp_n_addr & 8191) + ((tmp_e_addr & 8191) << 16)));
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 28, ((tmp_M_addr & 8191) + ((tmp_addr & 8191) << 16)));
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 32, ((res_addr & 8191) + ((hmac_tmp_addr & 8191) << 16)));
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 36, ((hmac_key_tmp_addr & 8191) + ((hmac_result_addr & 8191) << 16)));
            FXintf.AHBWrite(dev.ahb_sel, Const_addr + 40, (hmac_buf_tmp_addr & 8191));
            return 0;
        }
        #endregion"init functions - end"

        #region "inter-operation functions - start"
        /// <summary>
        /// Returns the host-minus-engine millisecond offset that init last computed, or 0 if init
        /// has not run or g_mode matched neither side.
        /// </summary>
        public double Get_TimerDiff()
        {
            return g_TimerDiff;
        }
        /// <summary>
        /// Stores the gap time as given, with no range check. init resets it to 0.
        /// </summary>
        public void Set_GapTime(double time)
        {
            g_GapTime = time;
        }
        #endregion

        #region "basic functions - start"

        
        /// <summary>
        /// Writes CR_TE_INIT first with SET and then with RESET, so the bit is pulsed rather than
        /// left in one state. The three following init helpers use the same two-write pattern on
        /// their own bits, and each returns 0.
        /// </summary>
        public uint TE_init(devstruct dev)
        {

            if (g_init_verbose != 0)
                print_log(String.Format("{2,-4}{0}::{1}\r\n", dev.DevName, MethodBase.GetCurrentMethod().Name,""));

            FXintf.wregWrite(dev.regbase + C_RADDR, SET | ((byte)(1) << CR_TE_INIT));
            FXintf.wregWrite(dev.regbase + C_RADDR, RESET | ((byte)(1) << CR_TE_INIT));
            return 0;
        }
        public uint ddc_tx_fifo_init(devstruct dev)
        {

            if (g_init_verbose != 0)
                print_log(String.Format("{2,-4}{0}::{1}\r\n", dev.DevName, MethodBase.GetCurrentMethod().Name, ""));

            FXintf.wregWrite(dev.regbase + C_RADDR, SET | ((byte)(1) << CR_DDC_TX_FIFO_INIT));
            FXintf.wregWrite(dev.regbase + C_RADDR, RESET | ((byte)(1) << CR_DDC_TX_FIFO_INIT));
            return 0;
        }
        public uint ddc_rx_fifo_init(devstruct dev)
        {
            if (g_init_verbose != 0)
                print_log(String.Format("{2,-4}{0}::{1}\r\n", dev.DevName, MethodBase.GetCurrentMethod().Name, ""));

            FXintf.wregWrite(dev.regbase + C_RADDR, SET | ((byte)(1) << CR_DDC_RX_FIFO_INIT));
            FXintf.wregWrite(dev.regbase + C_RADDR, RESET | ((byte)(1) << CR_DDC_RX_FIFO_INIT));
            return 0;
        }
        /// <summary>
        /// Pulses CR_TIMER_INIT. init calls it before reading REAL_TIME_ADDR, so elapsed engine
        /// times are measured from this restart.
        /// </summary>
        public uint timer_init(devstruct dev)
        {

            if (g_init_verbose != 0)
                print_log(String.Format("{2,-4}{0}::{1}\r\n", dev.DevName, MethodBase.GetCurrentMethod().Name, ""));

            FXintf.wregWrite(dev.regbase + C_RADDR, SET | ((byte)(1) << CR_TIMER_INIT));
            FXintf.wregWrite(dev.regbase + C_RADDR, RESET | ((byte)(1) << CR_TIMER_INIT));
            return 0;
        }
        #endregion
        #region "run functions - start"
        
        /// <summary>
        /// Entry point for a run. init_run_core resets the per-run flags and the engines before
        /// load_otp writes key material, and reversing that order would let the RISC reset come
        /// after the load. It always returns 0 and ignores the results of both calls.
        /// </summary>
        public uint configure_run(string excel_file_name, uint otp_num = 0)
        {
            if (g_verbose != 0)
                print_log(String.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, ""));

            init_run_core();
            load_otp(excel_file_name, otp_num);
            return 0;
        }
        /// <summary>
        /// Resets the per-run test flags, then for each side disables HDCP, clears received message
        /// headers and cycles the RISC reset. The source side is handled fully before the sink.
        /// Flags set by ftn_set_lv_check_not_RCVList or ftn_set_smng_parallel are cleared here, so
        /// those setters must be called after this.
        /// </summary>
        public uint init_run_core()
        {
            if (g_verbose != 0)
                print_log(String.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, ""));

            test_purpose_variable_init();

            hdcp_disable(source);
            rx_msg_header_clear(source);
            // Assert comes before release. Reversing the two calls would leave the RISC held in
            // reset.
            risc_reset_assert(source);
            risc_reset_release(source);
            hdcp_disable(sink);
            rx_msg_header_clear(sink);
            risc_reset_assert(sink);
            risc_reset_release(sink);
            hdcp_reset_REAUTH_REQ(sink);//add it because of source VID SYNC related with hdcp_enable and dp init
            return 0;
        }
        /// <summary>
        /// In sink mode, loads the certificate and private key tables that match otp_num,
        /// unreversed. In source mode, loads DCPkpub byte-reversed. read_val_sheet only recognises
        /// the suffixes 0 and 1, so any other otp_num writes nothing and still returns 0. Any other
        /// g_mode loads nothing.
        /// </summary>
        public uint load_otp(string excel_file_name, uint otp_num)
        {
            if (g_verbose != 0)
                print_log(String.Format("{2,-4}{0}({1})\r\n", MethodBase.GetCurrentMethod().Name, otp_num, ""));

            if (g_mode == "sink")
            {
                read_val_sheet(excel_file_name, String.Format("certrx{0}", otp_num), Certrx_Rx_ID, 522, 0, sink);
                read_val_sheet(excel_file_name, String.Format("PrivateKey{0}", otp_num), PrvKey_addr, 320, 0, sink);
            }
            if (g_mode == "source")
            {
                read_val_sheet(excel_file_name, "DCPkpub", DCPkpub_addr, 384, 1, source);
            }
            return 0;
        }
        /// <summary>
        /// Puts every per-run test variable back to its default, then clears four sink control
        /// bits. Most flags default to 0. lv_sm_k, lv_LC_Send_L_prime_r8051 and
        /// lv_RepeaterAuth_Stream_Ready_r8051 default to 1. It always returns 0.
        /// </summary>
        public uint test_purpose_variable_init()
        {
            lv_cur_RxID = 0;
            lv_pre_RxID = 0;
            lv_Invalid_H = 0;
            lv_Invalid_L = 0;
            lv_not_send_L_8051 = 0;// for streammanage repeater manage
            lv_Invalid_V = 0;
            lv_Invalid_V_ack = 0;
            lv_Invalid_M = 0;
            lv_send_H = 0;
            lv_send_L = 0;
            lv_Seq_num_V_inc = 0;
            lv_not_send_M_8051 = 0;// for streammanage repeater manage
            lv_check_not_RCVList = 0;
            lv_REPEATER = 0;
            lv_CASCADE_DEPTH = 0;
            lv_DEVICE_COUNT = 0;
            lv_MAX_DEVS_EXCEEDED = 0;
            lv_MAX_CASCADE_EXCEEDED = 0;
            lv_PRESENT_HDCP2_0 = 0;
            lv_PRESENT_HDCP1_X = 0;
            lv_smng_parallel = 0;
            lv_sm_k = 1;//for RepeaterAuth_Stream_Manage
            // A new 16-byte buffer is allocated on each call, and its count is set to 16 to match,
            // so no stream data carries over from an earlier run.
            lv_sm_STREAM_ID_TYPE_pack = new byte[16];
            lv_sm_STREAM_ID_TYPE_cnt = 16;

            lv_notprinterror = 0;
            lv_LC_Send_L_prime_r8051 = 1;
            lv_RepeaterAuth_Stream_Ready_r8051 = 1;
            lv_Skip_ErrorMsg = 0;
            lv_SKE_Send_Eks_RcvTime = 0;

            // These clear writes always go to the sink block, whatever g_mode is.
            FXintf.wregWrite(sink.regbase + C_RADDR, RESET | (uint)((byte)(1) << CR_8051_Invalid_L));
            FXintf.wregWrite(sink.regbase + C_RADDR, RESET | (uint)((byte)(1) << CR_8051_not_send_L));
            FXintf.wregWrite(sink.regbase + C_RADDR, RESET | (uint)((byte)(1) << CR_8051_Invalid_M));
            FXintf.wregWrite(sink.regbase + C_RADDR, RESET | (uint)((byte)(1) << CR_8051_not_send_M));
            return 0;
        }
        /// <summary>
        /// Asserting writes the RISC_RESET bit with RESET, while releasing writes it with SET. The
        /// pair is always used assert-then-release.
        /// </summary>
        public uint risc_reset_assert(devstruct dev)
        {
            FXintf.wregWrite(dev.regbase + RISC_CR_ADDR, RESET | ((byte)(1) << RISC_RESET));
            return 0;
        }
        public uint risc_reset_release(devstruct dev)
        {
            FXintf.wregWrite(dev.regbase + RISC_CR_ADDR, SET | ((byte)(1) << RISC_RESET));
            return 0;
        }
        public uint main_fpga_reset()
        {
            return 0;
        }
        /// <summary>
        /// Copies one built-in key or certificate table, chosen by sheet_name, into the device's
        /// AHB memory at addr. A nonzero g_UseTestKey selects the test variant of each table. An
        /// unrecognised sheet_name writes nothing, and the method always returns 0.
        /// </summary>
        public uint read_val_sheet(string excel_file_name, string sheet_name, uint addr, uint size, uint reverse, devstruct dev)
        {

            // With reverse set, the first size bytes are written in reverse order through a
            // 522-byte scratch buffer. For example, a size of 3 with a table of {a,b,c} writes
            // {c,b,a}.
            if (reverse != 0)
            {
                byte[] tmp = new byte[522];
                int i;
                if (sheet_name == "certrx0")
                {
                    if (g_UseTestKey == 0)
                    {
                        for (i = 0; i < size; i++)
                        {
                            tmp[i] = certrx0[size - 1 - i];
                        }
                    }
                    else
                    {
                        for (i = 0; i < size; i++)
                        {
                            tmp[i] = testcertrx0[size - 1 - i];
                        }
                    }
                    FXintf.AHB_write_array(dev.ahb_sel, addr, size, tmp);

                }
                else if (sheet_name == "PrivateKey0")
                {
                    if (g_UseTestKey == 0)
                    {
                        for (i = 0; i < size; i++)
                        {
                            tmp[i] = privatekey0[size - 1 - i];
                        }
                    }
                    else
                    {
                        for (i = 0; i < size; i++)
                        {
                            tmp[i] = testprivatekey0[size - 1 - i];
                        }
                    }

                    FXintf.AHB_write_array(dev.ahb_sel, addr, size, tmp);
                }
                else if (sheet_name == "certrx1")
                {
                    if (g_UseTestKey == 0)
                    {
                        for (i = 0; i < size; i++)
                        {
                            tmp[i] = certrx1[size - 1 - i];
                        }
                    }
                    else
                    {
                        for (i = 0; i < size; i++)
                        {
                            tmp[i] = testcertrx1[size - 1 - i];
                        }
                    }
                    FXintf.AHB_write_array(dev.ahb_sel, addr, size, tmp);
                }
                else if (sheet_name == "PrivateKey1")
                {
                    if (g_UseTestKey == 0)
                    {
                        for (i = 0; i < size; i++)
                        {
                            tmp[i] = privatekey1[size - 1 - i];
                        }
                    }
                    else
                    {
                        for (i = 0; i < size; i++)
                        {
                            tmp[i] = testprivatekey1[size - 1 - i];
                        }
                    }

                    FXintf.AHB_write_array(dev.ahb_sel, addr, size, tmp);
                }
                else if (sheet_name == "DCPkpub")
                {
                    if (g_UseTestKey == 0)
                    {
                        for (i = 0; i < size; i++)
                        {
                            tmp[i] = DCPkpub[size - 1 - i];
                        }
                    }
                    else
                    {
                        for (i = 0; i < size; i++)
                        {
                            tmp[i] = TestDCPkpub[size - 1 - i];
                        }
                    }

                    FXintf.AHB_write_array(dev.ahb_sel, addr, size, tmp);
                }
            }
            else
            {
                // Without reversal, the table is handed to AHB_write_array as is, with size bytes
                // written starting at addr.
                if (sheet_name == "certrx0")
                {
                    if (g_UseTestKey == 0)
                    {
                        FXintf.AHB_write_array(dev.ahb_sel, addr, size, certrx0);
                    }
                    else
                    {
                        FXintf.AHB_write_array(dev.ahb_sel, addr, size, testcertrx0);
                    }
                }
                else if (sheet_name == "PrivateKey0")
                {
                    if (g_UseTestKey == 0)
                    {
                        FXintf.AHB_write_array(dev.ahb_sel, addr, size, privatekey0);
                    }
                    else
                    {
                        FXintf.AHB_write_array(dev.ahb_sel, addr, size, testprivatekey0);
                    }

                }
                else if (sheet_name == "certrx1")
                {
                    if (g_UseTestKey == 0)
                    {
                        FXintf.AHB_write_array(dev.ahb_sel, addr, size, certrx1);
                    }
                    else
                    {
                        FXintf.AHB_write_array(dev.ahb_sel, addr, size, testcertrx1);
                    }
                }
                else if (sheet_name == "PrivateKey1")
                {
                    if (g_UseTestKey == 0)
                    {
                        FXintf.AHB_write_array(dev.ahb_sel, addr, size, privatekey1);
                    }
                    else
                    {
                        FXintf.AHB_write_array(dev.ahb_sel, addr, size, testprivatekey1);
                    }

                }
                else if (sheet_name == "DCPkpub")
                {
                    if (g_UseTestKey == 0)
                    {
                        FXintf.AHB_write_array(dev.ahb_sel, addr, size, DCPkpub);
                    }
                    else
                    {
                        FXintf.AHB_write_array(dev.ahb_sel, addr, size, TestDCPkpub);
                    }

                }
            }
            return 0;
        }
        /// <summary>
        /// Sets CR_HDCP_TE_EN through the SET form of the control write. disable_te clears the same
        /// bit through the RESET form.
        /// </summary>
        public uint enable_te(devstruct dev)
        {
            if (g_init_verbose != 0)
                print_log(String.Format("{2,-4}{0}::{1}\r\n", dev.DevName, MethodBase.GetCurrentMethod().Name, ""));

            FXintf.wregWrite(dev.regbase + C_RADDR, SET | (0x1u << CR_HDCP_TE_EN));
            return 0;
        }
        public uint disable_te(devstruct dev)
        {
            if (g_init_verbose != 0)
                print_log(String.Format("{2,-4}{0}::{1}\r\n", dev.DevName, MethodBase.GetCurrentMethod().Name, ""));

            FXintf.wregWrite(dev.regbase + C_RADDR, RESET | (0x1u << CR_HDCP_TE_EN));
            return 0;
        }
        /// <summary>
        /// Checks that the gap between the previous message start and the current message end does
        /// not exceed time, in milliseconds. A limit of 0 skips the check and returns 0. For
        /// example, with a limit of 200 and a measured 215.4 ms, the value is truncated to 215,
        /// which is greater than 200, so the method returns Error_time_check. A measured 200
        /// passes.
        /// </summary>
        public uint time_check(devstruct dev, uint time, string msg_name)
        {
            if (time != 0)
            {
                uint real_time = get_msg_time(dev);
                if (real_time > time)
                {
                    print_result(String.Format("time_check Error: {0},time({1}),real({2} ms)\r\n", msg_name, time, real_time));
                    return Error_time_check;
                }
                // The pass message is printed only at verbosity above 1, while the failure message
                // always prints.
                if (g_verbose > 1)
                {
                    print_result(String.Format("Satisfy Timing: {0}({1} ms>{2} ms)\r\n", msg_name, time, real_time));
                }
            }
            return 0;
        }
        /// <summary>
        /// Subtracts the previous message's start timestamp from the current message's end
        /// timestamp, both decoded by get_time_ms, and truncates the result toward zero to whole
        /// milliseconds.
        /// </summary>
        private uint get_msg_time(devstruct dev)
        {
            double msg_cur_etime = get_time_ms(dev, MSG_CUR_MSG_ETIME_ADDR);
            double msg_prev_stime = get_time_ms(dev, MSG_PREV_MSG_STIME_ADDR);
            return (uint)(msg_cur_etime - msg_prev_stime);
        }
        /// <summary>
        /// Reads the engine's free-running timer in milliseconds, optionally prints it, and
        /// truncates the fraction.
        /// </summary>
        private uint get_real_time_obsolete(devstruct dev, uint display = 0)
        {
            double real_time = 0;
            real_time = get_time_ms(dev, REAL_TIME_ADDR);
            if (display != 0)
            {
                print_log(String.Format("real time: {0}ms\r\n", real_time));
            }
            return (uint)real_time;
        }
        /// <summary>
        /// Decodes a timer register as a fixed-point millisecond count. The bits above the low 4
        /// hold whole milliseconds, and the low 4 hold sixteenths. For example, a raw value of 0x25
        /// gives 2 + 5/16 = 2.3125 ms.
        /// </summary>
        public double get_time_ms(devstruct dev, uint addr)
        {
            double val = FXintf.wregRead(dev.regbase + addr);
            val = ((((uint)(val) >> 4))) + (((uint)(val) & 0xf) / 16.0);
            return val;
        }
        /// <summary>
        /// Checks the source side only. A set REAUTH_REQ is tested before the connection state.
        /// Both failures stop polling and return the same Error_hdmi_disconnected code.
        /// </summary>
        public uint check_reauth_hpd()
        {
            if (check_reauth_req(source) == 1)
            {
                print_result(String.Format("HDMI REAUTH_REQ bit is set!!\r\n"));
                polling_off();
                return Error_hdmi_disconnected;
            }
            else if (check_hdmi_connected(source) == 0)
            {
                print_result(String.Format("HDMI disconnected!!\r\n"));
                polling_off();
                return Error_hdmi_disconnected;
            }
            else
                return 0;
        }
        /// <summary>
        /// Busy-waits until the engine timer has advanced by at least wait_time milliseconds,
        /// re-reading REAL_TIME_ADDR on each loop. A wait_time of 0 or less returns at once. When
        /// the check_reauth_hpd parameter is 1, each pass also checks the source for a
        /// reauthentication request or a disconnect, whatever dev is, and aborts with
        /// Error_hdmi_disconnected.
        /// </summary>
        public uint wait_ms(devstruct dev, float wait_time = 0, uint check_reauth_hpd = 0)
        {
            if (g_verbose != 0)
                print_log(String.Format("{3,-4}{0}::{1}({2})\r\n", dev.DevName, MethodBase.GetCurrentMethod().Name, wait_time,""));

            double cur_tick_time = get_time_ms(dev, REAL_TIME_ADDR);
            double tick_time = 0;
            while (tick_time < wait_time)
            {
                if (check_reauth_hpd==1)
                {
                    if (check_reauth_req(source) == 1)
                    {
                        print_result(String.Format("HDMI REAUTH_REQ bit is set!!\r\n"));
                        polling_off();
                        return Error_hdmi_disconnected;
                    }
                    else if (check_hdmi_connected(source) == 0)
                    {
                        print_result(String.Format("HDMI disconnected!!\r\n"));
                        polling_off();
                        return Error_hdmi_disconnected;
                    }
                }
                tick_time = get_time_ms(dev, REAL_TIME_ADDR) - cur_tick_time;
            }

            return 0;
        }
        /// <summary>
        /// Negative check: it passes only if the DUT does not send
        /// RepeaterAuth_Send_ReceiverID_List. The source header is polled for up to 3000 ms of
        /// source engine time, and any header whose id matches that message marks it as detected.
        /// An Error_msg_header result ends the wait early with the verdict so far. A disconnect is
        /// returned at once. Any other nonzero result just keeps polling.
        /// </summary>
        private uint ftn_check_not_RepeaterAuth_Send_ReceiverID_List()
        {
            if (g_verbose != 0)
                print_log(String.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, ""));

            ArrayList msg_kind_list = new ArrayList() { "" };
            uint msg_cnt = 0;
            uint rst = 0;
            double cur_tick_time = get_time_ms(source, REAL_TIME_ADDR);
            bool detected = false;


            while ((get_time_ms(source, REAL_TIME_ADDR) - cur_tick_time) < 3000)
            {
                rst = rx_msg_header(msg_kind_list, ref msg_cnt, source, g_RepeaterAuth_Send_ReceiverID_List_receive_time,0, 0,0);
                if (rst == 0)
                {
                    if (msg_cnt == msg_id[(int)msg_indx.RepeaterAuth_Send_ReceiverID_List])
                    {
                        detected = true;
                    }
                }
                else if (rst == Error_hdmi_disconnected)
                {
                    print_result(String.Format("ftn_check_not_RepeaterAuth_Send_ReceiverID_List: HDMI Disconnected!!\r\n"));
                    return rst;
                }
                else if (rst == Error_msg_header)
                {
                    if (detected == true)
                    {
                        print_result(String.Format("Error: DUT shall not transmit RepeaterAuth_Send_ReceiverID_List(Ref-3C-5)\r\n"));
                        return Error_source_test;
                    }
                    else
                        return 0;
                }
            }
            // This is reached when the 3000 ms window runs out without an Error_msg_header result,
            // so the verdict rests only on whether the message was seen.
            if (detected == true)
            {
                print_result(String.Format("Error: DUT shall not transmit RepeaterAuth_Send_ReceiverID_List(Ref-3C-5)\r\n"));
                return Error_source_test;
            }
            return 0;
        }
        /// <summary>
        /// Source-side steps after the DUT is authenticated. If lv_check_not_RCVList is set, only
        /// the negative check runs. Otherwise bit 0 of the byte at RxCaps_addr + 2 decides the
        /// path. When it is set, the repeater path runs: the receiver ID list, the Ack, and stream
        /// management either before or after the Ack, depending on lv_smng_parallel. Then HDCP_EN
        /// is called with 100. When the bit is clear, HDCP_EN is called with 200.
        /// </summary>
        private uint ftn_source_check_repeater_action()
        {
            if (g_verbose != 0)
                print_log(String.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, ""));

            uint rst = 0, stream_manage_flag = 0;
            if (lv_check_not_RCVList != 0)
            {
                if ((rst = ftn_check_not_RepeaterAuth_Send_ReceiverID_List()) != 0)
                {
                    return rst;
                }
            }
            else
            {
                uint RxCaps_reg = FXintf.AHBReadByte(source.ahb_sel, RxCaps_addr + 2) & 0x1;
                if (RxCaps_reg != 0)
                {
                    //for HDCP2.2 + Repeater Required
                    if (lv_smng_parallel != 0)
                    {
                        // In parallel mode the ReceiverID_List can arrive inside stream
                        // management. stream_manage_flag then becomes 1 and the separate receive
                        // below is skipped.
                        if ((rst = ftn_source_repeater_stream_manage(ref stream_manage_flag)) != 0)
                        {
                            return rst;
                        }
                    }
                    if (stream_manage_flag == 0)
                    {
                        if (g_verbose != 0)
                            print_log(String.Format("{0,-4}Repeater(RxID) 1:\r\n", ""));
                        if ((rst = RepeaterAuth_Send_ReceiverID_List("rx", source, g_RepeaterAuth_Send_ReceiverID_List_receive_time)) != 0)
                        {
                            return rst;
                        }
                    }
                    // The Ack and the post-Ack stream management are skipped when either RxInfo
                    // exceeded flag is nonzero, and the flow goes straight to HDCP_EN.
                    if (RxInfo_MAX_DEVS_EXCEEDED == 0 && RxInfo_MAX_CASCADE_EXCEEDED == 0)
                    {
                        if (g_verbose != 0)
                            print_log(String.Format("{0,-4}Repeater(RxID) 2:\r\n", ""));
                        if ((rst = RepeaterAuth_Send_Ack("tx", source, 0)) != 0)
                        {
                            return rst;
                        }
                        if (lv_smng_parallel == 0)
                        {
                            if ((rst = ftn_source_repeater_stream_manage(ref stream_manage_flag)) != 0)
                            {
                                return rst;
                            }
                        }
                    }
                    if ((rst = HDCP_EN("rx", source,100)) != 0)
                    {
                        return rst;
                    }
                }
                else
                {
                    if ((rst = HDCP_EN("rx", source,200)) != 0)
                    {
                        return rst;
                    }
                }
            }
            return rst;
        }
        /// <summary>
        /// Ends a source run against a sink. It runs the optional negative check, then calls
        /// HDCP_EN with 200 while g_check_reauth_hpd is 1. The flag is cleared on both the success
        /// and failure branches, so it never stays set after this returns.
        /// </summary>
        private uint ftn_sourceWsink_end()
        {
            if (g_verbose != 0)
                print_log(String.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, ""));

            uint rst = 0;
            if (lv_check_not_RCVList != 0)
            {
                if ((rst = ftn_check_not_RepeaterAuth_Send_ReceiverID_List()) != 0)
                {
                    return rst;
                }
            }
            g_check_reauth_hpd = 1;
            if ((rst = HDCP_EN("rx", source, 200)) != 0)
            {
                g_check_reauth_hpd = 0;
                return rst;
            }
            else
            {
                g_check_reauth_hpd = 0;
                return rst;
            }
		}
        
        private uint ftn_set_lv_check_not_RCVList()
        {
            lv_check_not_RCVList = 1;
            return 0;
        }
        /// <summary>
        /// Sends RepeaterAuth_Stream_Manage and then waits for the next header, accepting either
        /// Stream_Ready or ReceiverID_List. If the list comes first, it is processed, rxid_flag is
        /// set to 1, and a second wait accepts only Stream_Ready. Stream_Ready is processed last.
        /// rxid_flag is only ever set here, never cleared, so the caller must pass it in as 0.
        /// </summary>
        private uint ftn_source_repeater_stream_manage(ref uint rxid_flag)
        {
            if (g_verbose != 0)
                print_log(String.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, ""));

            uint rst = 0;
            uint rtt = 0;

            if (g_verbose != 0)
                print_log(String.Format("{0,-4}Repeater(StreamMM) 1:\r\n", ""));
            if ((rst = RepeaterAuth_Stream_Manage("tx", source)) != 0)
            {
                return rst;
            }
            else
            {
                if (g_verbose != 0)
                    print_log(String.Format("{0,-4}Repeater(StreamMM) 2:\r\n", ""));
                ArrayList msg_list1 = new ArrayList() { msg_indx.RepeaterAuth_Stream_Ready, msg_indx.RepeaterAuth_Send_ReceiverID_List };
                if ((rst = rx_msg_header(msg_list1, ref rtt, source, g_RepeaterAuth_Stream_Ready_receive_time, 1, 1,0)) != 0)
                {
                    return rst;
                }
                else
                {
                    if (rtt == msg_id[(int)msg_indx.RepeaterAuth_Send_ReceiverID_List])
                    {
                        if (g_verbose != 0)
                            print_log(String.Format("{0,-4}Repeater(RxID) 1:\r\n", ""));
                        if ((rst = RepeaterAuth_Send_ReceiverID_List("rx", source, g_RepeaterAuth_Send_ReceiverID_List_receive_time)) != 0)
                        {
                            return rst;
                        }
                        rxid_flag = 1;
                        ArrayList msg_list = new ArrayList() { msg_indx.RepeaterAuth_Stream_Ready };
                        if ((rst = rx_msg_header(msg_list, ref rtt, source, g_RepeaterAuth_Stream_Ready_receive_time, 1, 1,0)) != 0)
                        {
                            return rst;
                        }
                    }
                    if ((rst = RepeaterAuth_Stream_Ready("rx", source, g_RepeaterAuth_Stream_Ready_receive_time)) != 0)
                    {
                        return rst;
                    }
                    else
                        return rst;
                }
            }
        }
        /// <summary>
        /// Tries the stored-km path first. Error_undef_RxID falls back to the no-stored-km
        /// exchange, which checks H_prime against g_AKE_Send_H_prime_receive_time and Pairing_Info
        /// against 2000 ms. Any other error is returned as is. On the stored-km path, H_prime is
        /// checked against 2000 ms. Each time check runs right after its receive, because
        /// get_msg_time reads the timestamps of the latest message.
        /// </summary>
        private uint ftn_source_check_RxID_action()
        {
            if (g_verbose != 0)
                print_log(String.Format("{1,-4}{0}\r\n", MethodBase.GetCurrentMethod().Name, ""));

            uint rst = AKE_Stored_km("tx", source);
            if (rst != 0)
            {
                if (rst == Error_undef_RxID)
                {
                    if ((rst = AKE_No_Stored_km("tx", source)) != 0)
                    {
                        return rst;
                    }
                    if ((rst = AKE_Send_H_prime("rx", source, g_time_out)) != 0)
                    {
                        return rst;
                    }
                    if ((rst = time_check(source, g_AKE_Send_H_prime_receive_time, "AKE_Send_H_prime")) != 0)
                    {
                        return rst;
                    }
                    if ((rst = AKE_Send_Pairing_Info("rx", source, g_time_out)) != 0)
                    {
                        return rst;
                    }
                    if ((rst = time_check(source, 2000, "AKE_Send_Pairing_Info")) != 0)
                    {
                        return rst;
                    }
                }
                else
                {
                    return rst;
                }
            }
            else
            {
                if ((rst = AKE_Send_H_prime("rx", source, g_time_out)) != 0)
                {
                    return rst;
                }
                if ((rst = time_check(source, 2000, "AKE_Send_H_prime")) != 0)
                {
                    return rst;
                }
            }
            return rst;
        }
        /// <summary>
        /// Selects the mode in which stream management runs before the repeater Ack. init_run_core
        /// clears this flag, so it must be set after that call.
        /// </summary>
        private uint ftn_set_smng_parallel()
        {
            lv_smng_parallel = 1;
            return 0;
        }
        #endregion
    }
}
