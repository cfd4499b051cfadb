using System;
using HDCP1xBasic;
using Infrastructure.Controls;

namespace Modules.Transmitter14
{
    /// <summary>
    /// One row of the test tree (as Modules.Repeater.TestItems, with the members this module uses).
    /// </summary>
    public class TestItems : ITestItem
    {
        /// <summary>
        /// Nullable so a tri-state check box can hold an indeterminate state on a group row.
        /// </summary>
        public bool? IsSelected { get; set; }
        public int ID { get; set; }
        public string ItemName { get; set; }
        public string ItemDesc { get; set; }
        /// <summary>
        /// "O" means the test expects output video and anything else means it does not.
        /// </summary>
        public string IsOutVideo { get; set; }
        public String TestResult { get; set; }
    }

    /// <summary>
    /// One step of a test item: the core's sink function and its OTP (hexadecimal text).
    /// </summary>
    public class ItemsFunc
    {
        public string Dir { get; set; }
        public SinkFunc_Indx Func_Indx { get; set; }
        public string OTP { get; set; }
    }
}
