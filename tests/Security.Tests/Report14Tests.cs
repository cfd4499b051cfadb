/*
 * Builds an HDCP 1.4 report the way the transmitter module does, with a one-table DataSet for the
 * rows and test items for the trials, then saves it as HTML and checks the text. Each test gets a
 * new report, table and unique temp folder, and Dispose deletes the folder. The rows decide which
 * items appear in the summary table; only items added with AddTestItem get a section listing their
 * trials.
 */
using System;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using HDCP1xBasic;
using HTMLReportEngine14;
using Xunit;

namespace Security.Tests
{
    // The HDCP 1.4 report as Transmitter14's run_sink builds and fills it.
    public class Report14Tests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "Report14Tests_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Columns are added before any row, and Row below fills them in this order.
        /// </summary>
        private readonly DataTable table = new DataTable("HDCP2xTestTbl");
        private readonly Report report = new Report();

        public Report14Tests()
        {
            table.Columns.Add(new DataColumn("ID", typeof(int)));
            table.Columns.Add(new DataColumn("Item", typeof(string)));
            table.Columns.Add(new DataColumn("Description", typeof(string)));
            table.Columns.Add(new DataColumn("Result", typeof(string)));
            table.Columns.Add(new DataColumn("TestNum", typeof(int)));
            DataSet dataSet = new DataSet();
            dataSet.Tables.Add(table);
            report.ReportFields.Add(new Field("Item", "Item"));
            report.ReportFields.Add(new Field("Description", "Description"));
            report.ReportFields.Add(new Field("Result", "Result"));
            report.ReportTitle = "HDCP1.x Report";
            report.IncludeChart = true;
            report.ChartTitle = "Test Result Statistic";
            // The chart fields name the Result and TestNum columns added above.
            report.ChartChangeOnField = "Result";
            report.ChartValueField = "TestNum";
            report.ChartLabelHeader = "Status";
            report.ReportSource = dataSet;
        }

        public void Dispose()
        {
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        private string Save(hdcp1xTE_core core)
        {
            report.SaveReport(core, folder, "HDCP1x_Report.html");
            return File.ReadAllText(Path.Combine(folder, "HDCP1x_Report.html"));
        }

        private void Row(int id, string item, string result)
        {
            table.Rows.Add(id, item, "desc " + item, result, 1);
        }

        [Fact]
        public void SaveReportWritesItemsTrialsAndTotalsAndReaddingAnItemReplacesIt()
        {
            hdcp1xTE_core core = new hdcp1xTE_core();
            core.SetCompanyName("Acme");
            // The last argument caps the item's trials; the next test shows that 20 admits exactly
            // 20.
            report.AddTestItem(0x201, "1A-01", "desc 1A-01", 20);
            report.AddTestTrial(0x201, _Test_Result._Pass, "Log_Acme_/1A-01_1.txt", null);
            report.AddTestTrial(0x201, _Test_Result._Fail, "Log_Acme_/1A-01_2.txt", null);
            // The section heading shows this total result.
            report.SetTotalResult(0x201, _Test_Result._Fail);
            Row(0x201, "1A-01", "Failed");
            Row(0x209, "1A-09", "Incomplete");   // not selected: a row without a test item

            string html = Save(core);
            // The company name set on the core appears as a table cell.
            Assert.Contains("<td>Acme</td>", html);
            Assert.Contains("<td>1A-09</td>", html);
            Assert.Contains("<h3>1A-01: Fail</h3>", html);
            // Trials are listed in the order they were added, each with its log link.
            Assert.Contains("<li>Pass <a href=\"Log_Acme_/1A-01_1.txt\">log</a></li><li>Fail <a href=\"Log_Acme_/1A-01_2.txt\">log</a></li>", html);
            // A row with no test item is listed in the table but gets no section.
            Assert.DoesNotContain("<h3>1A-09", html);

            // The next run adds the same item again: only its new trials are reported.
            report.AddTestItem(0x201, "1A-01", "desc 1A-01", 20);
            // Adding the same id again starts the item empty: its two earlier trials are gone and
            // this becomes its only trial.
            report.AddTestTrial(0x201, _Test_Result._Pass, "Log_Acme_/1A-01_1.txt", null);
            report.SetTotalResult(0x201, _Test_Result._Pass);
            html = Save(core);
            Assert.Contains("<h3>1A-01: Pass</h3>", html);
            // One <li> in the whole page: the re-added item's single trial.
            Assert.Single(Regex.Matches(html, "<li>"));
        }

        [Fact]
        public void AnItemAddedWithTwentyTrialsKeepsTwenty()
        {
            report.AddTestItem(0x30A, "1B-01b", "desc 1B-01b", 20);
            for (int j = 1; j <= 20; j++)
                Assert.True(report.AddTestTrial(0x30A, _Test_Result._Pass, "1B-01b_" + j + ".txt", null));
            // The 21st trial is refused with false and never reaches the page.
            Assert.False(report.AddTestTrial(0x30A, _Test_Result._Pass, "1B-01b_21.txt", null));
            Row(0x30A, "1B-01b", "Passed");

            string html = Save(new hdcp1xTE_core());
            Assert.Equal(20, Regex.Matches(html, "<li>").Count);
            Assert.DoesNotContain("1B-01b_21.txt", html);
        }

        [Fact]
        public void ARaisedMaximumStoresAndRevertsTheExtraTrials()
        {
            _TestItem item = new _TestItem("1A-01", "desc 1A-01", 1);
            Assert.True(item.AddTrial(_Test_Result._Pass, "1A-01_1.txt", null));
            // Raising the maximum after the first trial lets a second one in.
            item.MaxTrialCnt = 2;

            Assert.True(item.AddTrial(_Test_Result._Fail, "1A-01_2.txt", null));
            // Indexes start at 0, so index 1 is the second trial.
            Assert.Equal("1A-01_2.txt", item.GetTrial(1).LogFile);
            Assert.True(item.RevertTrial());
            // RevertTrial drops the first trial too, not only the one added after the raise.
            Assert.Null(item.GetTrial(0));
        }
    }
}
