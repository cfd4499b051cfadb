using FXLibrary;

namespace HDCP1xBasic
{
    /// <summary>
    /// Crypto unit (CAU) of one TE engine, working in the engine's AHB window. Both cores build
    /// one per engine in set_base_addr, so the parent is taken as object.
    /// </summary>
    public class hdcp2xCAU
    {
        public uint ahb_sel;
        public uint cau_sel;
        public FX2intf FXintf;
        public object pParent;

        public hdcp2xCAU(uint ahb_sel, uint cau_sel, FX2intf FXintf, object pParent)
        {
            this.ahb_sel = ahb_sel;
            this.cau_sel = cau_sel;
            this.FXintf = FXintf;
            this.pParent = pParent;
        }
    }
}
