using System;
using FXLibrary;

namespace HDCP1xBasic
{
    public partial class hdcp1xTE_core
    {
        /// <summary>
        /// Runs one step of the TE as upstream source of a repeater DUT (Repeater_UpFunc_Indx).
        /// </summary>
        public uint TE_CallRepeaterSourceFunc(uint funcIndx, string dir, devstruct dev, uint timeOut)
        {
            return 1;
        }
    }
}
