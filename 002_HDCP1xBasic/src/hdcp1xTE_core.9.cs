using System;
using FXLibrary;

namespace HDCP1xBasic
{
    public partial class hdcp1xTE_core
    {
        /// <summary>
        /// Runs one sink step of a transmitter DUT test (SinkFunc_Indx); 0 = pass,
        /// Error_skip_test = skipped, anything else = fail.
        /// </summary>
        public uint TE_CallSinkFunc(uint funcIndx, string excel_file_name, uint otp_num = 0, uint init_call = 1)
        {
            return 1;
        }
    }
}
