using System.Collections.Generic;

namespace HDCP2xBasic
{
    /// <summary>
    /// State of the HDCP 2.x core that the shared files of HDCP1xBasic (register map, state, basic core
    /// API) do not hold: the 2.x settings, the message tables, the protocol state and the key
    /// material.
    /// </summary>
    public partial class hdcp2xTE_core
    {
        /// <summary>A message function: "tx" sends the message, "rx" waits for it and checks it.</summary>
        delegate uint msgFunc(string dir, devstruct dev, uint time = 0);

        // Register map additions of the 2.x engine (C_RADDR bit, RX_SIDE_INFO bits, EDID memory)
        public const int CR_REPEATER_REQ = 12;
        public const int RSI_RXINFO_CHECK = 12;
        public const int RSI_RXINFO_MAX_DEVS_EXCEED_CHECK = 13;
        public const int RSI_MAX_DEVS_EXCEEDED = 14;
        public const int RSI_RXINFO_MAX_CASCADE_EXCEED_CHECK = 15;
        public const int RSI_MAX_CASCADE_EXCEEDED = 17;
        public const uint EdidMemAddr = 0x824;

        // AHB addresses of the fields that sit in a message buffer (msg_base_addr) and of the
        // sink's certificate, private key and the V/M references
        public const uint Certrx_Rx_ID = 0x0020;        // AKE_Send_Cert
        public const uint Edkey_Ks_addr = 0x0350;       // SKE_Send_Eks: Edkey(Ks) 16, Riv 8
        public const uint Riv_addr = 0x0360;
        public const uint V_prime_addr = 0x0375;        // RepeaterAuth_Send_ReceiverID_List after RxInfo and seq_num_V
        public const uint V_addr = 0x0450;              // RepeaterAuth_Send_Ack
        public const uint PrvKey_addr = 0x0D00;         // 320 bytes
        public const uint V_ref_addr = 0x0E40;          // 32 bytes
        public const uint M_ref_addr = 0x0E60;          // 32 bytes
        public const uint Cipher_Ks_addr = 0x0EA0;      // session key and IV the cipher runs on (Set_Ks, Set_Riv)
        public const uint Cipher_Riv_addr = 0x0EB0;

        // Payload size of each message (msg_indx), RepeaterAuth_Send_ReceiverID_List without IDs
        public static readonly uint[] msg_size_name = { 0, 0, 11, 533, 128, 32, 8, 32, 16, 8, 32, 24, 21, 0, 16, 16, 5, 32, 3, 5, 5 };

        devstruct dump;
        msgFunc[] FuncList, msg_func;
        // Sink script: per received message name, the actions and their time limits
        Dictionary<string, uint[]> sink_Action_list = new Dictionary<string, uint[]>();
        Dictionary<string, uint[]> sink_Time_list = new Dictionary<string, uint[]>();

        // Versions shown in the report title
        public string g_VERSION_DATE = "";
        public string g_2xTE_VERSION { get { return g_TE_VERSION; } }

        // Settings
        double g_TimerDiff, g_GapTime;
        bool g_Edid_Initialized;
        uint g_UseTestKey, g_SourceTestKey, g_self_test, g_trig_ddc_addr, g_Not_stop_hdcp_disable_error, g_TE_ALLOW_NOT_StoredKm,
            g_WriteAkeInitCount, g_check_reauth_hpd;
        uint g_AKE_init_receive_time, g_AKE_Stored_km_receive_time, g_AKE_Send_H_prime_receive_time, g_LC_Init_receive_time,
            g_SKE_Send_Eks_receive_time, g_AKE_init_send_time, g_LC_Send_L_prime_receive_time, g_hdcp_dis_time_out, g_side_time_out,
            g_HPD_time_CTS, g_H_timeout_11T2, g_H_timeout_11T3, g_L_timeout_13T2, g_V_timeout_02T2, g_M_timeout_10T2, g_REAUTH_REQ_OLD;
        uint g_TE_1B_CASCADE_DEPTH, g_TE_1B_DEVICE_COUNT, g_TE_3B_CASCADE_DEPTH, g_TE_3B_DEVICE_COUNT, g_TE_3C11_CASCADE_DEPTH,
            g_TE_3C11_DEVICE_COUNT, g_TE_3C12_CASCADE_DEPTH, g_TE_3C12_DEVICE_COUNT, g_TE_3C18_DEVICE_COUNT, g_TE_3C19_CASCADE_DEPTH;
        // ms: ReceiverID_List within 3 s, Ack within 2 s, Stream_Ready within 100 ms
        uint g_RepeaterAuth_Send_ReceiverID_List_receive_time = 3000, g_RepeaterAuth_Send_Ack_receive_time = 2000,
            g_RepeaterAuth_Stream_Manage_receive_time = 20000, g_RepeaterAuth_Stream_Ready_receive_time = 100;
        uint lv_Skip_ErrorMsg, lv_SKE_Send_Eks_RcvTime;
        uint reg_edid_en, reg_edid_rw_en, reg_blk_mem_edid_we, reg_blk_mem_edid_addr, reg_blk_mem_edid_din;

        // Protocol state
        byte[] Km = new byte[16], Ks = new byte[16], Riv = new byte[8], Rn = new byte[8], dkey2 = new byte[16], Edkey_Ks = new byte[16];
        byte[] Rtx = new byte[8], TxCaps = { 0x02, 0x00, 0x00 }, Prev_Rrx = new byte[8];
        // The source's pairing record of the last receiver that sent AKE_Send_Pairing_Info
        bool g_Paired;
        byte[] Paired_RxID = new byte[5], Paired_Km = new byte[16], Paired_Ekh_Km = new byte[16], Paired_m = new byte[16];
        uint Seq_num_V, Seq_num_M, RxInfo_depth, RxInfo_dc, RxInfo_MAX_DEVS_EXCEEDED, RxInfo_MAX_CASCADE_EXCEEDED, RxInfo_PRESENT_HDCP2_0,
            RxInfo_PRESENT_HDCP1_X, RepeaterAuth_Send_Ack_rcv, RepeaterAuth_Stream_Manage_rcv, not_check_RepeaterAuth_Stream_Manage_rcv;
        double start_time, end_time;

        // Licensed data the bench build gets from the licence holder: the EDID the TE sink shows,
        // the production and facsimile receiver certificates, private keys, DCP public key and
        // test values, and the receiver IDs of the emulated repeater's downstream devices
        byte[] g_Edid = new byte[128], g_EdidExtHDMI = new byte[128];
        // (DCPkpub: n, 384 bytes, then e)
        byte[] certrx0 = new byte[522], certrx1 = new byte[522], privatekey0 = new byte[320], privatekey1 = new byte[320], DCPkpub = new byte[385];
        byte[] testcertrx0 = new byte[522], testcertrx1 = new byte[522], testprivatekey0 = new byte[320], testprivatekey1 = new byte[320],
            TestDCPkpub = new byte[385];
        byte[] TestKs0 = new byte[16], TestKs1 = new byte[16], TestRiv0 = new byte[8], TestRiv1 = new byte[8], TestRrx0 = new byte[8], TestRrx1 = new byte[8];
        byte[] TestRtx0 = new byte[8], TestRtx1 = new byte[8], TestKm0 = new byte[16], TestKm1 = new byte[16], TestRn0 = new byte[8], TestRn1 = new byte[8];
        byte[] g_TestReceiverID_list = new byte[31 * 5];
        // a V/V' that cannot match
        byte[] Invalid_Data = new byte[16];

        public hdcp2xTE_core()
        {
            FuncList = new msgFunc[] { null, null, AKE_Init, AKE_Send_Cert, AKE_No_Stored_km, AKE_Stored_km, AKE_Send_rrx, AKE_Send_H_prime,
                AKE_Send_Pairing_Info, LC_Init, LC_Send_L_prime, SKE_Send_Eks, RepeaterAuth_Send_ReceiverID_List, RTT_Ready, RTT_Challenge,
                RepeaterAuth_Send_Ack, RepeaterAuth_Stream_Manage, RepeaterAuth_Stream_Ready, Receiver_AuthStatus, AKE_Transmitter_Info,
                AKE_Receiver_Info };
            // msg_func is indexed by the received hardware message ID
            msg_func = new msgFunc[FuncList.Length];
            for (int i = 0; i < FuncList.Length; i++) msg_func[msg_id[i]] = FuncList[i];
        }
    }
}
