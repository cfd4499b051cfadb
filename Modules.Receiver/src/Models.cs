using HDCP2xBasic;

namespace Modules.Receiver
{
    // TestItems, the row of the test tree, is Modules.Transmitter14.TestItems (same members).

    /// <summary>
    /// One step of a test item: the core's source function and its timeout (ms).
    /// </summary>
    public class ItemsFunc
    {
        public string Dir { get; set; }
        public FuncList_Indx Func_Indx { get; set; }
        public uint TimeOut { get; set; }
    }
}
