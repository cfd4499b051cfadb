using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Controls;
using FXLibrary;
using HDCP1xBasic;

#if HDCP2X
namespace HDCP2xBasic
#else
namespace HDCP1xBasic
#endif
{
    /// <summary>
    /// State of one TE core: the board, its engines, the settings the modules set, the sink
    /// capture record, the source authentication state and the log.
    /// </summary>
#if HDCP2X
    public partial class hdcp2xTE_core
#else
    public partial class hdcp1xTE_core
#endif
    {
        // Board, engines, clock, log window (set by hdcp1xTE_init)
        public FX2intf FXintf;
        public devstruct source, sink, extsource;
        RichTextBox s_logwin;
        Clock g_Clock;
        ArrayList usbScanList = new ArrayList();
        int selectedScanItem;

        // Settings
        string g_mode = "sink";
        string g_DEVICE = "HDMI";
#if HDCP2X
        public string g_VERSION = "2.2";
#else
        string g_VERSION = "1.4";
#endif
        uint g_verbose = 0, g_init_verbose = 0, g_config_verbose = 0, g_interim_verbose = 0;
        uint g_time_out = 20000;            // ms
        uint g_test_wait_time = 0;          // ms
        uint g_ddc_time_out = 1000;         // ms, 0 = none
        uint g_ddc_output_clk = 100;        // kHz
        float g_AUTH_done_time = 0;         // ms
        uint g_VPG_EN = 1;
        uint g_sink_1_1_feature_supported = 0, g_sink_hdcp2x_supported = 0, g_sink_manual_hpd_supported = 0;
        uint g_cp_edid_hpd = 0;
        uint g_max_ksv = 1;
        uint g_authe_count = 1;
        uint g_WriteAnCount = 0, g_WriteAnMax = 10;
        uint g_rand_gen = 0;
        uint g_DVI_EnPOS_V27_Mode = 0;
        uint g_HDCP_EN_CLR = 0;
        uint g_HPD_time = 100;              // ms
        long g_HpdGapTime = 0;
        uint g_Monitor_Pattern = 0, g_last_Monitor_Pattern = uint.MaxValue, g_last_DVI_Mode = uint.MaxValue;
        bool g_WarningAsError, g_CheckingKSVlist, g_CheckingVideo = true, g_set_ksv_ready_done;
        ulong g_BKSV;
        bool g_realtime_log = true;
        string g_delay_log = "", g_result_buf = "", g_ConfigureInfo = "";
        uint g_MsgLine;
        bool g_bMsgDump;
        string g_CompanyName = "", g_DeviceType = "", g_ProductModelNumber = "", g_ProductDescription = "", g_FWSWRevision = "";
        int sink_current_otp;
        bool bCheckReceiverId_List;

        // Data the bench build gets from the licence holder: the EDID images the TE sink shows and
        // the downstream KSV list of the emulated repeater (127 devices)
        byte[] g_Edid_720_480P60_HDMI = new byte[256], g_Edid_720_480P60_DVI = new byte[256];
        byte[] g_Edid_720_576P50_HDMI = new byte[256], g_Edid_720_576P50_DVI = new byte[256];
        byte[] g_ReceiverID_List = new byte[127 * 5];

        // Sink capture record (ParseAction), timestamps in 50 MHz ticks
        uint TE_Status, VideoStatus, RipCount, RipCheckCount = 2, sink_PreCount, PreReadRipValue;
        ArrayList FirstActionList = new ArrayList();
        bool KSVReading;
        ulong ReadBstatusTime, ReadBcapsTime, ReadKSVTime, WriteAnTime, WriteAksvTime, WriteAinfoTime, ReadBksvTime, ReadR0pTime,
            ReadR0p1stTime, ReadRipTime, DutVideoFlagTime, TeHdmiModeTime, DutEncEnTime, DutEncDisTime, ReadVpH0Time, ReadVpH1Time,
            ReadVpH2Time, ReadVpH3Time, ReadVpH4Time, ReadPartVpTime, PreviousWriteAksvTime, WriteAksvTime1stTime, PreviousReadR0pTime;
        ulong ReadBstatusValue, ReadBcapsValue, ReadKSVValue, WriteAnValue, WriteAksvValue, WriteAinfoValue, ReadBksvValue, ReadR0pValue,
            ReadRipValue, DutVideoFlagValue, TeHdmiModeValue, DutEncEnValue, ReadVpH0Value, ReadVpH1Value, ReadVpH2Value, ReadVpH3Value,
            ReadVpH4Value;
        uint reg_casc_exceed, reg_depth, reg_dev_exceed, reg_dev_cnt, reg_repeater, reg_fifo_rdy;
        uint reg_blk_mem_ksv_addr, reg_blk_mem_ksv_din, reg_blk_mem_ksv_we;

        // Source authentication state and key material (TxKey.bin; RxKey and BksvValue come with
        // the bench build's keys)
        ulong An, M0, TxKsv, BksvValue;
        byte[] TxAn = new byte[8], chAksv = new byte[5], Rrx = new byte[8];
        ulong[] TxKey = new ulong[40], RxKey = new ulong[40];
        uint CLKA_freq = 75000;             // clock A cycles per ms
        int Cmd_Count;
        Stopwatch Main_StopWatch = new Stopwatch(), Sub_StopWatch = new Stopwatch(), Sub_RepStopWatch = new Stopwatch(), Main_RepStopWatch = new Stopwatch();
        uint ha, va, hfp, hs, hbp, vfp, vs, vbp;

        // HDCP 2.x test variables of the shared engine
        uint lv_cur_RxID, lv_pre_RxID, lv_Invalid_H, lv_Invalid_L, lv_not_send_L_8051, lv_Invalid_V, lv_Invalid_V_ack, lv_Invalid_M,
            lv_send_H, lv_send_L, lv_Seq_num_V_inc, lv_not_send_M_8051, lv_check_not_RCVList, lv_REPEATER, lv_CASCADE_DEPTH,
            lv_DEVICE_COUNT, lv_MAX_DEVS_EXCEEDED, lv_MAX_CASCADE_EXCEEDED, lv_PRESENT_HDCP2_0, lv_PRESENT_HDCP1_X, lv_smng_parallel,
            lv_sm_k, lv_sm_STREAM_ID_TYPE_cnt, lv_notprinterror, lv_LC_Send_L_prime_r8051, lv_RepeaterAuth_Stream_Ready_r8051;
        byte[] lv_sm_STREAM_ID_TYPE_pack;
        Queue<uint>[] msgLineQueue = { new Queue<uint>(), new Queue<uint>(), new Queue<uint>(), new Queue<uint>(), new Queue<uint>(),
            new Queue<uint>(), new Queue<uint>(), new Queue<uint>(), new Queue<uint>(), new Queue<uint>(), new Queue<uint>(),
            new Queue<uint>(), new Queue<uint>(), new Queue<uint>(), new Queue<uint>(), new Queue<uint>(), new Queue<uint>(),
            new Queue<uint>(), new Queue<uint>(), new Queue<uint>(), new Queue<uint>() };

        // Log
        StreamWriter LOG_FILE, RESULT_FILE;
        string LogPath = ".", LogDir = "", LogfileName = "TE_log.txt", CfgPath = "";
    }
}
