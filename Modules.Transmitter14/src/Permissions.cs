using HDCP1xBasic;

namespace Modules.Transmitter14
{
    /// <summary>
    /// The licence bits that allow a Transmitter14 run on each interface: the HDCP 1.4 bits, which
    /// the App's HDCP 1.4 mask keeps.
    /// </summary>
    public static class Permissions
    {
        public enum _E_Permissions
        {
            BASIC_SPEC = (int)_HDCP_Features.Inter1_4_HDMI,
            MHL3_TX_DUT_SPEC = (int)_HDCP_Features.Inter1_4_MHL,
        }
    }
}
