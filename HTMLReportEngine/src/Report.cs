using HDCP2xBasic;

namespace HTMLReportEngine
{
    // The result of a trial or a test item, under the names the HDCP 2.x modules use; the values are
    // those of HTMLReportEngine14._Test_Result.
    public enum _Test_Result
    {
        Incomplete = 0, UnKnow = 0, R_Input_HDCP_Done = 0,
        Passed = 1, Pass = 1, R_Input_HDCP_PASS = 1,
        Failed = 2, Fail = 2, R_Input_HDCP_Fail = 2,
        Warning = 3, R_Input_HDCP_Related = 3,
    }

    public class Field : HTMLReportEngine14.Field
    {
        public Field(string fieldName, string headerName) : base(fieldName, headerName)
        {
        }
    }

    /// <summary>
    /// The HDCP 2.x test report: the HDCP 1.4 report's layout, with the 2.x results and core.
    /// </summary>
    public class Report : HTMLReportEngine14.Report
    {
        public bool AddTestTrial(int id, _Test_Result result, string logFile, string logFileEx = null)
        {
            return base.AddTestTrial(id, (HTMLReportEngine14._Test_Result)result, logFile, logFileEx);
        }

        public void SetTotalResult(int id, _Test_Result result)
        {
            base.SetTotalResult(id, (HTMLReportEngine14._Test_Result)result);
        }

        public void SaveReport(hdcp2xTE_core core, string folder, string fileName)
        {
            base.SaveReport(folder, fileName, core.GetCompanyName(), core.GetDeviceType(), core.GetProductModelNumber(),
                core.GetProductDescription(), core.GetSWFWRevision());
        }
    }
}
