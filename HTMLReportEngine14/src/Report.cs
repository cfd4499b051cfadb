/*
 * Builds an HTML test report from the test items and trials the caller registers, plus a DataSet
 * that supplies the summary table. AddTestItem must run for an id before AddTestTrial or
 * SetTotalResult uses that id. SaveReport assembles one HTML string in this order: the device
 * data, a table of ReportSource's first table limited to the ReportFields columns, an optional bar
 * chart, and then a section per registered item, in ReportSource row order. Text values pass
 * through Encode before they are inserted into the markup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using HDCP1xBasic;

namespace HTMLReportEngine14
{
    // The result of a trial or a test item. Each module names the same results its own way.
    public enum _Test_Result
    {
        /// <summary>
        /// Aliases share a value, so ResultNames in Report turns any of them into one label by
        /// value: 0 Incomplete, 1 Pass, 2 Fail, 3 Warning.
        /// </summary>
        Incomplete = 0, _Incomplete = 0, E_Skipped = 0,
        _Pass = 1, E_Passed = 1,
        _Fail = 2, E_Failed = 2,
        _Warning = 3, E_Warning = 3,
    }

    // A column of the report table: the DataTable column and its header text.
    public class Field
    {
        public Field(string fieldName, string headerName)
        {
            FieldName = fieldName;
            HeaderName = headerName;
        }

        public string FieldName { get; set; }

        public string HeaderName { get; set; }
    }

    /// <summary>
    /// The HTML test report: the device data, the ReportSource table with its chart, and each test
    /// item with its trials and links to their logs. The object is reused across runs: adding an
    /// item id again replaces it.
    /// </summary>
    public class Report
    {
        /// <summary>
        /// Indexed by the numeric _Test_Result value, so its order must follow the enum's values 0
        /// to 3.
        /// </summary>
        private static readonly string[] ResultNames = { "Incomplete", "Pass", "Fail", "Warning" };
        /// <summary>
        /// Keyed by item id; AddTestItem assigns through the indexer, so adding an id again
        /// discards the earlier item and its trials.
        /// </summary>
        private readonly Dictionary<int, _TestItem> items = new Dictionary<int, _TestItem>();

        public Report()
        {
            ReportFields = new ArrayList();
        }

        public ArrayList ReportFields { get; set; }
        public string ReportTitle { get; set; }
        public string ReportFont { get; set; }
        public bool IncludeChart { get; set; }
        public string ChartTitle { get; set; }
        public string ChartChangeOnField { get; set; }
        public string ChartValueField { get; set; }
        public string ChartLabelHeader { get; set; }
        public DataSet ReportSource { get; set; }

        public void AddTestItem(int id, string itemName, string itemDesc, int maxTrialCount)
        {
            items[id] = new _TestItem(itemName, itemDesc, maxTrialCount);
        }

        public bool AddTestTrial(int id, _Test_Result result, string logFile, string logFileEx = null)
        {
            // The dictionary indexer throws KeyNotFoundException for an id that AddTestItem never
            // added.
            return items[id].AddTrial(result, logFile, logFileEx);
        }

        public void SetTotalResult(int id, _Test_Result result)
        {
            // Like AddTestTrial, this needs the id to have been added first; it overwrites any
            // earlier total.
            items[id].TotalResult = result;
        }

        public void SaveReport(hdcp1xTE_core core, string folder, string fileName)
        {
            // The core's five strings go in the order that cdfNames labels them.
            SaveReport(folder, fileName, core.GetCompanyName(), core.GetDeviceType(), core.GetProductModelNumber(),
                core.GetProductDescription(), core.GetSWFWRevision());
        }

        // Writes folder\fileName, creating the folder; cdf: company, device type, model, description, SW/FW revision.
        protected void SaveReport(string folder, string fileName, params string[] cdf)
        {
            // cdf is read by position against these five labels, so a call with fewer than five
            // values throws IndexOutOfRangeException.
            string[] cdfNames = { "Company Name", "Device Type", "Product Model Number", "Product Description", "SW/FW Revision" };
            StringBuilder html = new StringBuilder();
            html.AppendFormat("<html><head><title>{0}</title></head><body style=\"font-family:{1}\"><h1>{0}</h1><table border=\"1\">",
                Encode(ReportTitle), ReportFont);
            for (int i = 0; i < cdfNames.Length; i++)
                html.AppendFormat("<tr><th>{0}</th><td>{1}</td></tr>", cdfNames[i], Encode(cdf[i]));
            html.Append("</table><br><table border=\"1\"><tr>");
            foreach (Field field in ReportFields)
                html.AppendFormat("<th>{0}</th>", Encode(field.HeaderName));
            html.Append("</tr>");
            // The rows are materialised once, and the summary table, the chart and the item
            // sections all reuse them. Only Tables[0] is read.
            DataRow[] rows = ReportSource.Tables[0].Rows.Cast<DataRow>().ToArray();
            foreach (DataRow row in rows)
            {
                html.Append("<tr>");
                foreach (Field field in ReportFields)
                    html.AppendFormat("<td>{0}</td>", Encode(Convert.ToString(row[field.FieldName])));
                html.Append("</tr>");
            }
            html.Append("</table>");
            if (IncludeChart)
            {
                // One bar per value of ChartChangeOnField, as long as the sum of its ChartValueField.
                html.AppendFormat("<h2>{0}</h2><table><tr><th>{1}</th><th></th><th></th></tr>", Encode(ChartTitle), Encode(ChartLabelHeader));
                // Rows are grouped by the string form of the key. For example, two rows in one
                // group with values 2 and 3 sum to 5, which gives a bar 100 px wide.
                foreach (IGrouping<string, DataRow> group in rows.GroupBy(r => Convert.ToString(r[ChartChangeOnField])))
                {
                    int sum = group.Sum(r => Convert.ToInt32(r[ChartValueField]));
                    html.AppendFormat("<tr><td>{0}</td><td>{1}</td><td><div style=\"background:steelblue;width:{2}px\">&nbsp;</div></td></tr>",
                        Encode(group.Key), sum, sum * 20);
                }
                html.Append("</table>");
            }
            foreach (DataRow row in rows)
            {
                _TestItem item;
                // Each row's ID column selects an item; rows with no added item are skipped. Items
                // that appear in no row are never written.
                if (!items.TryGetValue(Convert.ToInt32(row["ID"]), out item))
                    continue;
                html.AppendFormat("<h3>{0}: {1}</h3><p>{2}</p><ol>", Encode(item.ItemName), ResultNames[(int)item.TotalResult], Encode(item.ItemDesc));
                for (int i = 0; i < item.TrialCnt; i++)
                {
                    _TrialStruct trial = item.GetTrial(i);
                    html.AppendFormat("<li>{0} <a href=\"{1}\">log</a>", ResultNames[(int)trial.TestResult], Encode(trial.LogFile));
                    // A trial without LogFileEx gets only the single log link.
                    if (trial.LogFileEx != null)
                        html.AppendFormat(" <a href=\"{0}\">source log</a>", Encode(trial.LogFileEx));
                    html.Append("</li>");
                }
                html.Append("</ol>");
            }
            html.Append("</body></html>");
            // This call does nothing if the folder already exists, and WriteAllText replaces any
            // existing file of the same name.
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, fileName), html.ToString());
        }

        private static string Encode(string text)
        {
            // Escapes characters such as <, > and & so that names and paths are shown as text and
            // not read as markup.
            return WebUtility.HtmlEncode(text);
        }
    }
}
