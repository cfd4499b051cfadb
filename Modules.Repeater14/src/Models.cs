using HDCP1xBasic;

namespace Modules.Repeater14
{
    // TestItems, the row of the test tree, is Modules.Transmitter14.TestItems.

    /// <summary>
    /// One step of a test item on the TE source (upstream) side: the core's repeater source function
    /// and its timeout (ms).
    /// </summary>
    public class UpItemsFunc
    {
        public string Dir { get; set; }
        public Repeater_UpFunc_Indx Func_Indx { get; set; }
        public uint TimeOut { get; set; }
    }

    /// <summary>
    /// One step of a test item on the TE sink (downstream) side: the core's repeater sink function
    /// and its OTP (hexadecimal text).
    /// </summary>
    public class DownItemsFunc
    {
        public string Dir { get; set; }
        public Repeater_DownFunc_Indx Func_Indx { get; set; }
        public string OTP { get; set; }
    }
}
