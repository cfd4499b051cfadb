using System;
using System.Diagnostics;

namespace HDCP1xBasic
{
    public partial class hdcp1xTE_core
    {
        /// <summary>
        /// Runs one step of the TE as upstream source of a repeater DUT (Repeater_UpFunc_Indx).
        /// 3A/3B: the TE feeds the DUT (source_normal) while the sink TE tests its downstream side.
        /// 3C: the TE tests the DUT's upstream side behind the sink TE's receiver (3C-I) or
        /// repeater (3C-II), after sink_init_done, and ends with source_test_done set. Returns 0,
        /// Error_skip_test with the sink side's skip gates, Error_time_check (0x08) when the sink
        /// side is not ready, Error_en_encrypt (0x20) when the DUT never became READY after the
        /// first part, 1 for an unknown index, else an error.
        /// </summary>
        public uint TE_CallRepeaterSourceFunc(uint funcIndx, string dir, devstruct dev, uint timeOut)
        {
            uint res;
            if (funcIndx <= (uint)Repeater_UpFunc_Indx.RepUp_3B_05) return source_normal();
            if (funcIndx == (uint)Repeater_UpFunc_Indx.RepUp_MsgBox) return 0;   // the module prompts the operator
            if (funcIndx > (uint)Repeater_UpFunc_Indx.RepUp_MsgBox) return 1;
            // 3C-I-01a..f (12..17) and 3C-II-01a..f (24..29): 1.1 features from c on, short read
            // in b, d, f, Ainfo written in e and f.
            uint k = (funcIndx >= 24) ? funcIndx - 24 : funcIndx - 12;
            uint Sink11 = (k >= 2) ? 1u : 0;

            if (k <= 5 && (g_sink_1_1_feature_supported != 0) != (Sink11 != 0))
            {
                print_result(String.Format("{0,-4}Sink 1.1Features_Supported={1}, Skip Test!\r\n", "", (g_sink_1_1_feature_supported != 0) ? "Yes" : "No"));
                return Error_skip_test;
            }
            if ((funcIndx == (uint)Repeater_UpFunc_Indx.RepUp_3C_I_02 || funcIndx == (uint)Repeater_UpFunc_Indx.RepUp_3C_I_02_hpd) && g_sink_manual_hpd_supported == 0)
            {
                print_result(String.Format("{0,-4}Sink Manual_HPD_Supported=No, Skip Test!\r\n", ""));
                return Error_skip_test;
            }
            // 3C-II-02a..04c (30..38): a runs only without Cp-Edid_Hpd, b and c only with it
            if (funcIndx >= 30 && funcIndx <= 38 && sink_cp_edid_hpd_skip(funcIndx % 3) != 0) return Error_skip_test;

            if (funcIndx == (uint)Repeater_UpFunc_Indx.RepUp_3C_I_02_hpd)
                res = wait_hdmi_disconnected(dev, (int)timeOut);   // the DUT passes the user's HPD upstream
            else
                res = source_wait_sink_init();
            if (res == 0) res = repeater_3C_I_BeforeAuth();
            if (res == 0)
            {
                switch (funcIndx)
                {
                    case 12: case 13: case 14: case 15: case 16: case 17:
                    case 24: case 25: case 26: case 27: case 28: case 29:
                        res = repeater_3C_test(Sink11, k & 1, (k >= 4) ? 1u : 0);
                        break;
                    case 19:    // 3C-I-03: new authentication in the first part
                        res = repeater_3C_test(g_sink_1_1_feature_supported, 0, 0, 2);
                        break;
                    case 20:    // 3C-I-04: new authentication in the second part
                        res = repeater_3C_I_FirstAuth(g_sink_1_1_feature_supported, 0, 1, 0, 1, 1, true);
                        if (res == 0) res = repeater_3C_test(g_sink_1_1_feature_supported, 0, 0);
                        break;
                    case 21:    // 3C-I-05: new authentication in the third part
                        res = repeater_3C_test(g_sink_1_1_feature_supported, 0, 0);
                        if (res == 0) res = repeater_3C_test(g_sink_1_1_feature_supported, 0, 0);
                        break;
                    case 22:    // 3C-I-06 downstream Bksv invalid
                    case 23:    // 3C-I-07 downstream R0' wrong
                    case 39:    // 3C-II-05 downstream V' wrong
                        res = repeater_3C_test(g_sink_1_1_feature_supported, 0, 0, 1, 1);
                        break;
                    case 40:    // 3C-II-06 DEVICE_COUNT beyond the DUT's maximum
                    case 42:    // 3C-II-08 MAX_DEVS_EXCEEDED downstream
                        res = repeater_3C_test(g_sink_1_1_feature_supported, 0, 0, 1, 0x80);
                        break;
                    case 41:    // 3C-II-07 DEPTH beyond 7
                    case 43:    // 3C-II-09 MAX_CASCADE_EXCEEDED downstream
                        res = repeater_3C_test(g_sink_1_1_feature_supported, 0, 0, 1, 0x800);
                        break;
                    default:    // 3C-I-02 (and after the HPD), 3C-II-02..04: regular
                        res = repeater_3C_test(g_sink_1_1_feature_supported, 0, 0);
                        break;
                }
            }
            source_WregWriteBit(ext_source_inter_board_addr, sink_init_done | source_test_done, source_test_done);
            return res;
        }

        /// <summary>
        /// Waits up to 20 s for the sink TE behind the DUT to signal sink_init_done.
        /// </summary>
        uint source_wait_sink_init()
        {
            Stopwatch watch = Stopwatch.StartNew();
            while ((FXintf.wregRead(ext_source_inter_board_addr) & sink_init_done) == 0)
            {
                if (watch.ElapsedMilliseconds > 20000)
                {
                    print_result(String.Format("Error: (Time out){0} ({1})\r\n", "source_wait_sink_init", 20000));
                    return Error_time_check;
                }
            }
            return 0;
        }

        /// <summary>
        /// Authentication of a repeater DUT after the before-authentication steps: the first part
        /// (An/Aksv written nRepeatAn times), the second part (READY within 5 s, Bstatus, KSV list,
        /// V') and the third part (Ri' over 128 frames). expect: 0 regular, 1 the DUT must not
        /// become READY, else the Bstatus bits it must set (0x80 MAX_DEVS_EXCEEDED, 0x800
        /// MAX_CASCADE_EXCEEDED), which end the authentication.
        /// </summary>
        uint repeater_3C_test(uint Sink11Features_Support, uint bShortRead, uint bWriteAinfo, uint nRepeatAn = 1, uint expect = 0)
        {
            uint Ret;
            byte BCaps = 0;
            uint BStatus = 0;
            if ((Ret = repeater_3C_I_FirstAuth(Sink11Features_Support, bShortRead, 1, bWriteAinfo, 1, nRepeatAn, true)) != 0)
                return Ret;

            print_log("\r\nSecond Part of Authentication\r\n");
            Ret = source_poll_readybit(ref BCaps, 1, Sink11Features_Support, 3, 5000);
            if (Ret == 1)
                return Error_en_encrypt;
            if (Ret != 0)
                return Ret;
            if (expect == 1)
            {
                print_result(String.Format("{0,-4}Error: DUT asserted READY although its downstream authentication failed!\r\n", ""));
                return Error_source_test;
            }
            if ((Ret = source_ReadBStatus(ref BStatus)) != 0)
                return Ret;
            if ((BStatus & 0x880) != expect)
            {
                print_result(String.Format("{0,-4}Error: Bstatus 0x{1:x4}, expected MAX_DEVS_EXCEEDED={2} MAX_CASCADE_EXCEEDED={3}!\r\n", "", BStatus, (expect >> 7) & 1, (expect >> 11) & 1));
                return Error_source_test;
            }
            if (expect != 0)
            {
                hdcp_disable(source);
                return 0;
            }
            if ((Ret = source_CheckVp(BStatus)) != 0)
                return Ret;

            print_log("\r\n");
            return source_128Frame_CompareRi(bShortRead, 5, bWriteAinfo & Sink11Features_Support);
        }

        /// <summary>
        /// Reads the KSV list and V' and compares V' with SHA-1(KSV list, Bstatus, M0).
        /// </summary>
        uint source_CheckVp(uint BStatus)
        {
            uint Ret;
            uint DevCnt = BStatus & 0x7f;
            byte[] KsvList = new byte[DevCnt * 5], Vp = new byte[20], V = new byte[20];
            if ((Ret = source_ReadRepeaterKSV(ref KsvList, DevCnt)) != 0)
                return Ret;
            if ((Ret = source_ReadVp(ref Vp)) != 0)
                return Error_source_test;

            byte[] Input = new byte[DevCnt * 5 + 2 + 8];
            KsvList.CopyTo(Input, 0);
            Input[DevCnt * 5] = (byte)BStatus;
            Input[DevCnt * 5 + 1] = (byte)(BStatus >> 8);
            for (int j = 0; j < 8; j++)
                Input[DevCnt * 5 + 2 + j] = (byte)(M0 >> (8 * j));
            FXintf.Sha1Cal(Input, (uint)Input.Length, ref V);
            // V' arrives as five words in the reverse byte order of the digest words
            for (int i = 0; i < 20; i++)
            {
                if (Vp[i] != V[i + 3 - 2 * (i % 4)])
                {
                    print_result(String.Format("{0,-4}Error: V' does not match V (Bstatus 0x{1:x4})!\r\n", "", BStatus));
                    return Error_source_test;
                }
            }
            print_result(String.Format("{0,-4}V' matches V  PASS\r\n", ""));
            return 0;
        }

        /// <summary>
        /// 2C-04d/e/f: encryption enabled at position 1 (short read) and at position 2.
        /// </summary>
        uint source_2C_04d_test(uint Sink11Features_Support = 0, uint bShortRead = 1, uint b128FrameRead = 1)
        {
            return source_2C_04_test(1, Sink11Features_Support, bShortRead, b128FrameRead);
        }
        uint source_2C_04e_test(uint Sink11Features_Support = 0, uint bShortRead = 0, uint b128FrameRead = 1)
        {
            return source_2C_04_test(2, Sink11Features_Support, bShortRead, b128FrameRead);
        }
        uint source_2C_04f_test(uint Sink11Features_Support = 0, uint bShortRead = 1, uint b128FrameRead = 1)
        {
            return source_2C_04_test(2, Sink11Features_Support, bShortRead, b128FrameRead);
        }
    }
}
