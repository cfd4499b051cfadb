namespace HDCP2xBasic
{
    /// <summary>
    /// Function indexes of the TE source (TE_CallSourceFunc) for the HDCP 2.x receiver and
    /// repeater tests.
    /// </summary>
    public enum FuncList_Indx
    {
        WAIT_AKEINIT_RX,
        READ_AKEINIT_RX,
        FORWARD_AKEINIT_TX,
        FORWARD_AKEINIT_WITH_CHANGING_RTX_RRX,
        FORWARD_AKEINIT_WITH_CHANGING_UPSTREAM_FLAGS,
        WAIT_AKESENDCERT_RX,
        FORWARD_AKESENDCERT_TX,
        FORWARD_AKESENDCERT_STORED_TX,
        WAIT_AKENOSTOREDKM_RX,
        READ_AKENOSTOREDKM_RX,
        FORWARD_AKENOSTOREDKM_TX,
        WAIT_LC_INIT_RX,
        FORWARD_LC_INIT_TX,
        WAIT_SKE_SEND_EKS_RX,
        CHECK_2xEncrypted_ID_NOT_EQUAL_RRX,
        CHECK_DUMP_STATUS,
        DVP_NET_RST,
        DVP_Send_CS,
        DVP_Send_RM,
        SET_CHECK_NOT_RCVLIST,
        SET_SMNG_PARALLEL,
        SOURCE_WSINK_END,
        NO_RXID_LIST_CHECK
    }
}
