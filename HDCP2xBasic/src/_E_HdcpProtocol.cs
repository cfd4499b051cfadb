namespace HDCP2xBasic
{
    /// <summary>
    /// The HDCP 2.x protocol version the TE runs (Set_VERSION): PRO2_2 = HDCP 2.2, PRO2_3 = HDCP 2.3.
    /// </summary>
    public enum _E_HdcpProtocol
    {
        PRO2_2,
        PRO2_3
    }
}
