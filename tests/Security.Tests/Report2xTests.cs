/*
 * Fills an HDCP 2.x report with one item per module, each given trials under that module's own
 * result names. After saving, it checks that all three modules render the same words and that the
 * company and model number come from the 2.x core. The test owns a unique temp folder, which
 * Dispose deletes.
 */
using System;
using System.Data;
using System.IO;
using HDCP2xBasic;
using HTMLReportEngine;
using Xunit;

namespace Security.Tests
{
    // The HDCP 2.x report as the 2.x modules fill it: each module's result names, saved with a 2.x core.
    public class Report2xTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "Report2xTests_" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        [Fact]
        public void EachModulesResultNamesReportTheSameResultsAndSaveReportTakesTheCdfFromThe2xCore()
        {
            DataTable table = new DataTable("HDCP2xTestTbl");
            table.Columns.Add(new DataColumn("ID", typeof(int)));
            table.Columns.Add(new DataColumn("Item", typeof(string)));
            table.Columns.Add(new DataColumn("Description", typeof(string)));
            table.Columns.Add(new DataColumn("Result", typeof(string)));
            table.Columns.Add(new DataColumn("TestNum", typeof(int)));
            DataSet dataSet = new DataSet();
            dataSet.Tables.Add(table);
            Report report = new Report();
            report.ReportFields.Add(new Field("Item", "Item"));
            report.ReportTitle = "HDCP2.2 Report";
            report.ReportSource = dataSet;

            // Transmitter (008), Receiver (005) and Repeater (006) name the results each their own way.
            _Test_Result[][] names =
            {
                new[] { _Test_Result.Passed, _Test_Result.Failed, _Test_Result.Warning, _Test_Result.Incomplete },
                new[] { _Test_Result.R_Input_HDCP_PASS, _Test_Result.R_Input_HDCP_Fail, _Test_Result.R_Input_HDCP_Related, _Test_Result.R_Input_HDCP_Done },
                new[] { _Test_Result.Pass, _Test_Result.Fail, _Test_Result.Warning, _Test_Result.UnKnow },
            };
            for (int m = 0; m < names.Length; m++)
            {
                // Item ids are the loop index, 0 to 2, matching the ID of each row.
                report.AddTestItem(m, "item" + m, "desc", 20);
                // A trial without a source log gets one link; the next call passes a source log
                // and gets a second link.
                report.AddTestTrial(m, names[m][0], "log" + m + "_1.txt");
                report.AddTestTrial(m, names[m][1], "log" + m + "_2.txt", "source" + m + ".txt");
                report.AddTestTrial(m, names[m][3], "log" + m + "_3.txt");
                // The total is the third name, Warning or its module's equivalent.
                report.SetTotalResult(m, names[m][2]);
                table.Rows.Add(m, "item" + m, "desc", "Warning", 1);
            }
            hdcp2xTE_core core = new hdcp2xTE_core();
            core.SetCompanyName("Acme");
            core.SetProductModelNumber("TX-1");

            // SaveReport takes the 2.x core, and the company and model strings checked below come
            // from it.
            report.SaveReport(core, folder, "HDCP2x_Report.html");

            string html = File.ReadAllText(Path.Combine(folder, "HDCP2x_Report.html"));
            Assert.Contains("<td>Acme</td>", html);
            Assert.Contains("<td>TX-1</td>", html);
            // The expected text shows the mapping. The first names render as Pass, the second as
            // Fail and the fourth (Incomplete, R_Input_HDCP_Done, UnKnow) as Incomplete. The third
            // names render as the Warning heading.
            for (int m = 0; m < names.Length; m++)
                Assert.Contains(string.Format("<h3>item{0}: Warning</h3><p>desc</p><ol><li>Pass <a href=\"log{0}_1.txt\">log</a></li>"
                    + "<li>Fail <a href=\"log{0}_2.txt\">log</a> <a href=\"source{0}.txt\">source log</a></li>"
                    + "<li>Incomplete <a href=\"log{0}_3.txt\">log</a></li></ol>", m), html);
        }
    }
}
