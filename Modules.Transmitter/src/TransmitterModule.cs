/*
 * Runs a sequence of transmitter test items against a shared test core and records each outcome in
 * a data table, an HTML report and on-screen status. The constructor reads a permission bitmask
 * from the current user's registry. Only when bit 0x40000 is set does it map each runnable item
 * name in InitTestItems to the ordered sink functions the core must call for it. Callers pass in
 * their controls through the static setters, and they must do so before run_sink, which writes to
 * the log RichTextBox, the start button and the status text. run_sink initializes the core, runs
 * every selected item for its repeat count, asks the user to confirm video output after each
 * trial, and saves the report. All state is static and shared by every instance and caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Win32;

using Infrastructure;
using Infrastructure.Extensions;
using HDCP2xBasic;
using HTMLReportEngine;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows;
using System.Threading;
using System.Windows.Threading;

namespace Modules.Transmitter
{
    /// <summary>
    /// Prism module whose view registration depends on the same permission bit as the item table;
    /// everything else lives in static members that any caller can reach without an instance.
    /// </summary>
    public class TransmitterModule : Infrastructure.ModuleBase
    {

        /// <summary>
        /// Fills ItemFunc on each construction through the dictionary indexer, so a second instance
        /// overwrites the same 26 keys instead of throwing on duplicates. With the permission bit
        /// clear, this constructor adds nothing to ItemFunc.
        /// </summary>
        public TransmitterModule(Microsoft.Practices.Unity.IUnityContainer container, IRegionManager regionManager)
            : base(container, regionManager)
        {
            // Opens HKEY_CURRENT_USER\SOFTWARE\HDCP; when that subkey is missing, hdcpChildKey is
            // null and Permissions keeps its default of 0, which turns off the item table and both
            // view registrations.
            RegistryKey hdcpKey = Registry.CurrentUser;
            RegistryKey softKey = hdcpKey.OpenSubKey("SOFTWARE", RegistryKeyPermissionCheck.ReadWriteSubTree);
            RegistryKey hdcpChildKey = softKey.OpenSubKey("HDCP", true); 
            
            if (hdcpChildKey != null)
                Permissions = System.Convert.ToUInt32(hdcpChildKey.GetValue("Permissions", ""));

            hdcpKey.Close();
			// Bit 0x40000 is the gate checked here, in InitializeModule and in
			// RegisterViewsAndTypes.
			if (( TransmitterModule.Permissions & 0x40000u)!=0)
            {
            // Colours for the three shared paragraphs that run_sink puts at the top of the log
            // box: entry 0 marks the start of a run, and entries 1 and 2 alternate between trials.
            newExternalParagraph[0].Foreground = Brushes.Black;
            newExternalParagraph[0].Background = Brushes.LightGray;
            newExternalParagraph[1].Foreground = Brushes.Black;
            newExternalParagraph[1].Background = Brushes.LightSkyBlue;
            newExternalParagraph[2].Foreground = Brushes.Black;
            newExternalParagraph[2].Background = Brushes.LightSeaGreen;

            // idx walks InitTestItems in step with the blocks below, so the blocks must stay in
            // array order. An increment with no assignment skips an entry that has no function
            // sequence, such as index 0 or 1A-10.
            int idx = 0;

          // Skips index 0, "1A Downstream With Receiver", so the first block binds index 1,
          // "1A-01".
          idx++;
         
            // Each 1A sequence calls Rx_Initialize, then Rx_Process_Main, then the item's own test
            // function. OTP is a hex string that run_sink parses with base 16; only 1A-02, 1A-11T3
            // and 1A-12 use "1".
            ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{
                new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Initialize, OTP = "0" },  
                new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Process_Main, OTP = "0" },
                new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Test_1A_01, OTP = "0" }
            };
            ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{
                new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Initialize, OTP = "0" },  
                new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Process_Main, OTP = "0" },
                new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Test_1A_02, OTP = "1" }
            };
            ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{
                new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Initialize, OTP = "0" },  
                new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Process_Main, OTP = "0" },
                new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Test_1A_03, OTP = "0" }
            };
            ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{
                new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Initialize, OTP = "0" },  
                new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Process_Main, OTP = "0" },
                new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Test_1A_04, OTP = "0" }
            };
            ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{
                new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Initialize, OTP = "0" },  
                new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Process_Main, OTP = "0" },
                new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Test_1A_05, OTP = "0" }
            };
            ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{
                new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Initialize, OTP = "0" },  
                new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Process_Main, OTP = "0" },
                new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Test_1A_06, OTP = "0" }
            };
            ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{
                new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Initialize, OTP = "0" },  
                new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Process_Main, OTP = "0" },
                new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Test_1A_07, OTP = "0" }
            };
            ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{
                new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Initialize, OTP = "0" },  
                new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Process_Main, OTP = "0" },
                new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Test_1A_08, OTP = "0" }
            };
            ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{
                new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Initialize, OTP = "0" },  
                new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Process_Main, OTP = "0" },
                new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Test_1A_09, OTP = "0" }
            };
            // These two increments skip index 10 ("1A-10") and index 11 ("1A-11"), leaving idx at
            // 12 for "1A-11T1".
            idx++;
            idx++;
            ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{
                new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Initialize, OTP = "0" },  
                new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Process_Main, OTP = "0" },
                new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Test_1A_11T1, OTP = "0" }
            };
            ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{
                new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Initialize, OTP = "0" },  
                new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Process_Main, OTP = "0" },
                new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Test_1A_11T2, OTP = "0" }
            };
            ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{
                new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Initialize, OTP = "0" },  
                new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Process_Main, OTP = "0" },
                new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Test_1A_11T3, OTP = "1" }
            };
            ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{
                new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Initialize, OTP = "0" },  
                new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Process_Main, OTP = "0" },
                new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Test_1A_12, OTP = "1" }
            };
            // Skips index 16 ("1A-13"), so the next two blocks bind "1A-13T1" and "1A-13T2" at 17
            // and 18.
            idx++;
            ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{
                new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Initialize, OTP = "0" },  
                new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Process_Main, OTP = "0" },
                new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Test_1A_13T1, OTP = "0" }
            };
            ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{
                new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Initialize, OTP = "0" },  
                new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Process_Main, OTP = "0" },
                new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Test_1A_13T2, OTP = "0" }
            };
            // Skips index 19, "1B Downstream With Repeater", so idx is 20 for "1B-01".
            idx++;

                // The 1B sequences leave out Rx_Initialize, starting at Rx_Process_Main and then
                // calling the item's test function.
                ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{
                    new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Process_Main, OTP = "0" },
                    new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Test_1B_01, OTP = "0" }
                };
                ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{
                    new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Process_Main, OTP = "0" },
                    new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Test_1B_02, OTP = "0" }
                };
                ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{
                    new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Process_Main, OTP = "0" },
                    new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Test_1B_03, OTP = "0" }
                };
                ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{
                    new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Process_Main, OTP = "0" },
                    new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Test_1B_04, OTP = "0" }
                };
                ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{
                    new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Process_Main, OTP = "0" },
                    new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Test_1B_05, OTP = "0" }
                };
                ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{
                    new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Process_Main, OTP = "0" },
                    new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Test_1B_06, OTP = "0" }
                };
                ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{
                    new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Process_Main, OTP = "0" },
                    new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Test_1B_07, OTP = "0" }
                };
                ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{
                    new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Process_Main, OTP = "0" },
                    new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Test_1B_08, OTP = "0" }
                };
                ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{
                    new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Process_Main, OTP = "0" },
                    new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Test_1B_09, OTP = "0" }
                };
                // Skips index 29 ("1B-10"). The last two blocks bind indexes 30 and 31, the final
                // entries of the 32-element array, so a new item in InitTestItems needs a matching
                // block or skip here.
                idx++;

                ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{
                    new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Process_Main, OTP = "0" },
                    new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Test_1B_10T0, OTP = "0" }
                };
                
                ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{
                    new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Process_Main, OTP = "0" },
                    new ItemsFunc() { Dir = "rx", Func_Indx = SinkFunc_Indx.Rx_Test_1B_10T1, OTP = "0" }
                };
            }

        }

        /// <summary>
        /// Adds the navigation view to the navigation region only when the permission bit is set;
        /// without it the module adds no view.
        /// </summary>
        protected override void InitializeModule()
        {


            if ((TransmitterModule.Permissions & 0x40000u) != 0)
                RegionManager.RegisterViewWithRegion(RegionNames.NavigationRegion, typeof(Views.NavigationView));

        }

        /// <summary>
        /// Registers HomeView as a navigation target under the same permission bit.
        /// </summary>
        protected override void RegisterViewsAndTypes()
        {
            if ((TransmitterModule.Permissions & 0x40000u) != 0)
                Container.RegisterNavigationType(typeof(Views.HomeView));
        }

        /// <summary>
        /// Returns the InitTestItems array object itself, not a copy, so a caller that sets
        /// IsSelected on its elements changes which items run_sink runs.
        /// </summary>
        public static TestItems[] GetTestItems()
        {
            return TransmitterModule.InitTestItems;
        }

        /// <summary>
        /// Sets the number of trials run_sink performs per selected item. With 0 the trial loop
        /// does not run, and the item still gets a table row showing "Incomplete".
        /// </summary>
        public static void Set_Repeat_Times(uint rep_times)
        {
            g_Repeat_Times = rep_times;
        }

        /// <summary>
        /// Base timeout handed to MessageBoxWin and ResultChkDialog; the video-check dialog gets
        /// ten times this value, for example 600 for the default 60.
        /// </summary>
        public static void Set_TimerCount(int timercnt)
        {
            g_TimerCount = timercnt;
        }

        /// <summary>
        /// This text is printed at the start of every trial's log, ahead of the item and iteration
        /// banner.
        /// </summary>
        public static void SettingInfo(String settinginfo)
        {
            g_SettingInfo = settinginfo;
        }

        /// <summary>
        /// When false, run_sink still fills the table and the report object but skips SaveReport.
        /// </summary>
        public static void SetIsGenerateReport(bool IsGenerateReport)
        {
            g_IsGenerateReport = IsGenerateReport;
        }

       

        /// <summary>
        /// run_sink overwrites this flag itself: false before core setup, true once both init calls
        /// return 0.
        /// </summary>
        public static void SetTEInitialized(bool bTEInitialized)
        {
            g_TEInitialized = bTEInitialized;
        }

        /// <summary>
        /// Stores the TextBlock used by SetStatusText; until it is set, status updates are dropped.
        /// </summary>
        public static void SetStatusTextBlock(TextBlock txtblk)
        {
            TransmitterModule.g_StatusTextBlock = txtblk;            
        }

        /// <summary>
        /// Writes directly when already on the TextBlock's dispatcher thread. Otherwise it marshals
        /// with Dispatcher.Invoke, which blocks the caller until the UI thread has applied the
        /// text.
        /// </summary>
        public static  void SetStatusText(string txt)
        {            
            if (TransmitterModule.g_StatusTextBlock!=null)
            {
                if (Thread.CurrentThread != TransmitterModule.g_StatusTextBlock.Dispatcher.Thread)
                  TransmitterModule.g_StatusTextBlock.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate { TransmitterModule.g_StatusTextBlock.Text = txt; }));
                else
                  TransmitterModule.g_StatusTextBlock.Text = txt;

            }
        }

        /// <summary>
        /// Index into InitTestItems that SetControlHandler describes; -1 means no item, and 0 to 31
        /// are the valid indexes.
        /// </summary>
        public static void SetFocusItem(int itemNum)
        {
            TransmitterModule.g_FocusItem = itemNum;
        }

        /// <summary>
        /// Returns the shared core, the same object run_sink initializes and releases.
        /// </summary>
        public static hdcp2xTE_core Get_TECore()
        {
            return TE_core;
        }

        /// <summary>
        /// Log_Win must hold a RichTextBox before run_sink runs, because run_sink casts it with as
        /// and reads its Dispatcher without a null check. It is also passed to the core's
        /// hdcp2xTE_init.
        /// </summary>
        public static void SetLogHandler(object LogHandler)
        {
            TransmitterModule.Log_Win = LogHandler;
        }

        /// <summary>
        /// Besides storing the button, calls reset_Edid_Initialized_Flag on the shared core each
        /// time a handler is supplied.
        /// </summary>
        public static void SetStartButtonHandler(object StartButton)
        {
            TransmitterModule.g_startbutton = StartButton;
            TE_core.reset_Edid_Initialized_Flag();
        }

        /// <summary>
        /// Does nothing until a handler is stored. The stored object must be a Button, because the
        /// result of the as cast is used directly; it marshals to the button's dispatcher thread
        /// the same way SetStatusText does.
        /// </summary>
        public static void SetStartButtonStatus(bool bEnable)
        {
            if (TransmitterModule.g_startbutton == null )
                return;
            if (Thread.CurrentThread != (TransmitterModule.g_startbutton as System.Windows.Controls.Button).Dispatcher.Thread)
                (TransmitterModule.g_startbutton as System.Windows.Controls.Button).Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate { (TransmitterModule.g_startbutton as System.Windows.Controls.Button).IsEnabled = bEnable; }));
            else
                (TransmitterModule.g_startbutton as System.Windows.Controls.Button).IsEnabled = bEnable;
        }

        /// <summary>
        /// Appends to the rich text box on the calling thread, so it must run on that control's UI
        /// thread. With g_FocusItem set to 1, the appended line is "Item &lt;1A-01&gt;: Regular
        /// Procedure - With previously connected Receiver (With stored km)".
        /// </summary>
        public static void SetControlHandler(object rtfItem)
        {
            TransmitterModule.g_rtfItem = rtfItem;
            if (TransmitterModule.g_FocusItem >= 0)
                (TransmitterModule.g_rtfItem as System.Windows.Controls.RichTextBox).AppendText(string.Format("Item <{0}>: {1}\r\n", TransmitterModule.InitTestItems[TransmitterModule.g_FocusItem].ItemName, TransmitterModule.InitTestItems[TransmitterModule.g_FocusItem].ItemDesc));
            else
                (TransmitterModule.g_rtfItem as System.Windows.Controls.RichTextBox).AppendText("Transmitter Test");
        }

        /// <summary>
        /// Returns the object stored by SetControlHandler, or null before that call.
        /// </summary>
        public static object GetControlHandler()
        {
            return TransmitterModule.g_rtfItem;
        }

        /// <summary>
        /// Exposes the mask read from the registry in the constructor; it is 0 when the HDCP key
        /// was absent.
        /// </summary>
        public static uint GetPermissions()
        {
            return TransmitterModule.Permissions;
        }

        /// <summary>
        /// Handler attached to ResultChkDialog.OnVideoCheckEvent; run_sink compares the stored
        /// value with the expected video type after each trial.
        /// </summary>
        public static void SetVideoStatus(int VideoType)
        {
            g_OutVideoType = VideoType;
        }

        /// <summary>
        /// Checks for folders left by an earlier run for the same company and model, and asks
        /// before reusing them. Returns true only when a folder exists and the user answers No;
        /// returns false when neither folder exists, when the user answers Yes, or when TE_core is
        /// null.
        /// </summary>
        public static bool CheckExistDirectory()
        {
            string ReportDir = "";
            string LogDir = "";
            string srcLog = "";
            string srcLogpath = "";
            bool ExistsLog = false;
            bool ExistsReport = false;
            bool ret = false;

            if (TE_core != null)
            {
                // Replaces the nine characters Windows forbids in file names with underscores. For
                // example, company "A/B" and model "X:1" give "A_B_X_1", so the folders are
                // "Report_A_B_X_1" and "Log_A_B_X_1"; run_sink builds the same names, so both
                // replacement lists must stay identical.
                string productModelNumber = TE_core.GetCompanyName() + "_" + TE_core.GetProductModelNumber();
                productModelNumber = productModelNumber.Replace("?", "_");
                productModelNumber = productModelNumber.Replace("/", "_");
                productModelNumber = productModelNumber.Replace(@"\", "_");
                productModelNumber = productModelNumber.Replace("|", "_");
                productModelNumber = productModelNumber.Replace("*", "_");
                productModelNumber = productModelNumber.Replace("<", "_");
                productModelNumber = productModelNumber.Replace(">", "_");
                productModelNumber = productModelNumber.Replace(":", "_");
                productModelNumber = productModelNumber.Replace("\"", "_");

                ReportDir = @"Report_" + productModelNumber;
                srcLog = @"Log_" + productModelNumber;
                // ExistsReport records whether the Log_ folder under GetLogPath exists; LogDir
                // below holds the Report_ folder path, whose existence goes into ExistsLog.
                srcLogpath = TE_core.GetLogPath() + @"\" + srcLog;
                ExistsReport = System.IO.Directory.Exists(srcLogpath);

                LogDir = TE_core.GetLogPath() + @"\" + ReportDir;
                ExistsLog = System.IO.Directory.Exists(LogDir);
            }

            if (!ExistsReport && !ExistsLog)
            {
                ret = false;
            }
            else
            {
                // The prompt names the Log_ folder when it exists, otherwise the Report_ folder,
                // and blocks until the user answers.
                MessageBoxResult Result =
                  Xceed.Wpf.Toolkit.MessageBox.Show(string.Format("Overwrite the existing directory({0})?", ExistsReport ? srcLogpath : LogDir),
                                           "Warning",
                                           MessageBoxButton.YesNo);

                if (Result == MessageBoxResult.Yes)
                    ret = false;
                else
                    ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Runs every selected item that has an ItemFunc entry. Returns 0 when the run completes or
        /// the user stops it, 1 when core setup fails or dut is not accepted, and init's error code
        /// when init fails. Item failures never change the return value; they go to the report, the
        /// table and NavigationView.SetResult.
        /// </summary>
        public static uint run_sink(String dut, uint iter = 1, uint special_mode = 0)
        {
            Field field = null;
            DataRow myRow = null;

            // The DataSet and its table are created on the first call and reused afterwards; later
            // calls only clear the rows, so the report source keeps the same schema.
            if (dataSet == null)
                dataSet = new System.Data.DataSet();
            if (dataTable == null)
            {
                dataTable = new DataTable("HDCP2xTestTbl");

                dataTable.Columns.Add(new DataColumn("ID", System.Type.GetType("System.Int32")));
                dataTable.Columns.Add(new DataColumn("Item", System.Type.GetType("System.String")));
                dataTable.Columns.Add(new DataColumn("Description", System.Type.GetType("System.String")));
                dataTable.Columns.Add(new DataColumn("Result", System.Type.GetType("System.String")));
                dataTable.Columns.Add(new DataColumn("TestNum", System.Type.GetType("System.Int32"))); 
                dataSet.Tables.Add(dataTable);
            }
            else
            {
                dataTable.Rows.Clear();
            }

            // The Report object and its three fields are built once; the title and chart settings
            // below are applied again on every call.
            if (report == null)
            {
                report = new Report();

                field = new Field("Item", "Item");
                report.ReportFields.Add(field);
                field = new Field("Description", "Description");
                report.ReportFields.Add(field);
                field = new Field("Result", "Result");
                report.ReportFields.Add(field);
            }
          
            // A g_VERSION of exactly "2.2" gives an HDCP2.2 title; any other value gives an
            // HDCP2.3 title.
            if (TE_core.g_VERSION == "2.2")
                report.ReportTitle = "HDCP2.2 Report(v" + TE_core.g_2xTE_VERSION + " " + TE_core.g_VERSION_DATE + ")";
            else
                report.ReportTitle = "HDCP2.3 Report(v" + TE_core.g_2xTE_VERSION + " " + TE_core.g_VERSION_DATE + ")";
            report.ReportFont = "Arial";
            report.IncludeChart = true;
            report.ChartTitle = "Test Result Statistic";
            // The chart settings name Result as the field the chart changes on and TestNum, which
            // every row sets to 1, as its value field.
            report.ChartChangeOnField = "Result";
            report.ChartValueField = "TestNum";
            report.ChartLabelHeader = "Status";
            report.ReportSource = dataSet;
            // The as cast yields null when Log_Win is not a RichTextBox, and the next line then
            // throws, so SetLogHandler must have run first.
            RichTextBox rtb = (Log_Win as System.Windows.Controls.RichTextBox);

            // Every log-box update and dialog in this method runs only through Invoke when the
            // caller is off the UI thread. Called on the UI thread, these blocks, including the
            // dialogs further down, are skipped entirely.
            if (Thread.CurrentThread != rtb.Dispatcher.Thread)
                rtb.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate {
                    rtb.Document.Blocks.Clear();
                    // The document is cleared first because a WPF block can have only one parent,
                    // and these shared paragraphs are added again on every run and trial.
                    rtb.Document.Blocks.Add(newExternalParagraph[0]);
                    rtb.AppendText("\r\n");
                }));

            if (TE_core == null)
            {
                TE_core = new hdcp2xTE_core();
            }

            // Same folder names as in CheckExistDirectory; LogDir here is the Log_ folder handed
            // to the core and used in the trial log paths.
            string ReportDir = "";
            string LogDir = "";
            string productModelNumber = TE_core.GetCompanyName() + "_" + TE_core.GetProductModelNumber();
            productModelNumber = productModelNumber.Replace("?", "_");
            productModelNumber = productModelNumber.Replace("/", "_");
            productModelNumber = productModelNumber.Replace(@"\", "_");
            productModelNumber = productModelNumber.Replace("|", "_");
            productModelNumber = productModelNumber.Replace("*", "_");
            productModelNumber = productModelNumber.Replace("<", "_");
            productModelNumber = productModelNumber.Replace(">", "_");
            productModelNumber = productModelNumber.Replace(":", "_");
            productModelNumber = productModelNumber.Replace("\"", "_");
            ReportDir = @"Report_" + productModelNumber;
            LogDir = @"Log_" + productModelNumber;

            uint error = 0;
            // Cleared before setup so that any early return below leaves it false; it becomes true
            // only after both hdcp2xTE_init and init return 0.
            g_TEInitialized = false;
            if (TE_core.hdcp2xTE_init("sink", Log_Win, null, LogDir, "TransmitterInitLog.txt", false) != 0)
                return 1;
            TE_core.TE_configure(1);
            error = TE_core.init("");
            if (error != 0)
                return error;
            g_TEInitialized = true;

            // otp starts from the value left by the previous run and is written back to g_otp on
            // both exits that follow the test loop.
            uint otp = g_otp;
            // Only "source" and "repeater" pass this check. Any other string logs the message and
            // returns 1, after the core is already initialized and while the start button is still
            // enabled.
            if (dut != "source" && dut != "repeater")
            {
                TE_core.print_log(string.Format("You have to choose between \"sink\" or \"repeater\"\r\n"));
                return 1;
            }

            // Selected items get a blank indicator and "Incomplete" before anything runs;
            // unselected items keep their TestResult from earlier runs, and that value appears in
            // their table rows.
            for (int i = 0; i < InitTestItems.Length; i++)
            {
                if (InitTestItems[i].IsSelected == true)
                {
                    Views.NavigationView.SetResult(i, null);
                    InitTestItems[i].TestResult = "Incomplete";
                }
            }

            // The button is disabled only after every early return above, and both normal exits
            // below enable it again.
            SetStartButtonStatus(false);
            // index counts trials across all items, not per item, and picks the banner paragraph
            // colour.
            int index = 0;
            _Test_Result result = _Test_Result.Incomplete;

            for (int i = 0; i < InitTestItems.Length; i++)
            {
                // The constructor gives 1A-10 no ItemFunc entry, so selecting it only shows this
                // notice and produces neither a trial nor a table row.
                if (InitTestItems[i].ItemName == "1A-10" && InitTestItems[i].IsSelected == true)
                {
                    if (Thread.CurrentThread != rtb.Dispatcher.Thread)
                        rtb.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate {
                            Views.MessageBoxWin msgWin = new Views.MessageBoxWin(InitTestItems[i].ItemName, string.Format("Item {0} test is not supported yet!", InitTestItems[i].ItemName), g_TimerCount);
                            msgWin.ShowDialog();
                        }));
                }

                // Items with no function sequence, such as the entries with an empty description
                // and the parent numbers, never appear in the table.
                if (ItemFunc.ContainsKey(InitTestItems[i].ItemName))
                {
                    if (InitTestItems[i].IsSelected == true)
                    {
                        // Registers the item with the report under its ID before its trials are
                        // added.
                        report.AddTestItem(InitTestItems[i].ID, InitTestItems[i].ItemName, InitTestItems[i].ItemDesc, 20);
                        SetStatusText(InitTestItems[i].ItemName + " test is running");
                        error = 0;

                        if (Thread.CurrentThread != rtb.Dispatcher.Thread)
                            rtb.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate {
                                rtb.Document.Blocks.Clear();
                            }));

                        // Each trial gets its own log file, banner, message trigger setup and
                        // result dialog.
                        for (int rep = 0; rep < g_Repeat_Times; rep++)
                        {
                            index++;
                            if (Thread.CurrentThread != rtb.Dispatcher.Thread)
                                rtb.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate {
                                    rtb.Document.Blocks.Clear();
                                    GC.Collect();
                                    GC.WaitForPendingFinalizers();
                                    // Odd counts, including the first trial of the run, show
                                    // paragraph 2 (LightSeaGreen), and even counts show paragraph
                                    // 1 (LightSkyBlue), so consecutive trials alternate colours.
                                    if (index % 2 == 0)
                                        rtb.Document.Blocks.Add(newExternalParagraph[1]);
                                    else
                                        rtb.Document.Blocks.Add(newExternalParagraph[2]);
                                    rtb.AppendText("\r\n");
                                }));

                            result = _Test_Result.Incomplete;
                            // The log file name is the item name plus the one-based iteration, for
                            // example "1A-01_1.txt" for the first trial.
                            TE_core.createlogfile(string.Format(InitTestItems[i].ItemName + "_{0}.txt", rep + 1));
                            TE_core.print_result(string.Format("Test Time:{0} (BetaVersion_2.10_Beta_1)\r\n", DateTime.Now));
                            TE_core.print_result(string.Format(g_SettingInfo + "\r\n================Test Item({0}) Iteration({1}) Begin===============\r\n", InitTestItems[i].ItemName, rep + 1));
                            // Each trial starts with SetHpd(0) and real-time logging off;
                            // real-time logging is turned back on after the message dump below.
                            TE_core.SetHpd(0);
                            TE_core.SetLogRealTime(false);
                            TE_core.msg_trig_init(TE_core.get_dev("sink"));

                            // Calls the item's functions in order and stops at the first nonzero
                            // error; OTP "1" parses to 1. If ItemFunc holds 33 or more entries,
                            // the loop exits before any call is made; the constructor alone adds
                            // 26.
                            for (int func = 0; func < ItemFunc[InitTestItems[i].ItemName].Length; func++)
                            {
                                otp = Convert.ToUInt32(ItemFunc[InitTestItems[i].ItemName][func].OTP, 16);
                                if (ItemFunc.Count >= 33)
                                    break;
                                error = TE_core.TE_CallSinkFunc((uint)ItemFunc[InitTestItems[i].ItemName][func].Func_Indx, "", otp, 1);
                                if (error != 0)
                                    break;
                            }

                            // When a function has already failed, the dump still runs but its
                            // return is discarded, so the first error is kept. Otherwise the
                            // dump's return becomes the trial's error.
                            if (error != 0)
                                TE_core.msg_trig_dump(TE_core.get_dev("sink"), 16);
                            else
                                error = TE_core.msg_trig_dump(TE_core.get_dev("sink"), 16);

                            TE_core.SetLogRealTime(true);
                            TE_core.print_result("\r\n");

                            // A first indicator: failures show at once, items that expect no video
                            // show as passed, and items marked "O" wait for the dialog. The
                            // indicator is set again after the dialog.
                            if (error != 0)
                                Views.NavigationView.SetResult(i, false);
                            else if (InitTestItems[i].IsOutVideo != "O")
                                Views.NavigationView.SetResult(i, true);

                            // Items marked "O" are expected to show E_GoodVideoWithHDCP and all
                            // others E_NoVideo; the value the user reports is compared with this.
                            int defaultVideoType = InitTestItems[i].IsOutVideo == "O" ? (int)_OutVideoTypeEnum.E_GoodVideoWithHDCP : (int)_OutVideoTypeEnum.E_NoVideo;
                            // Stays true when the dialog is not shown, which lets the trial loop
                            // continue.
                            bool? dlgresult = true;
                            if (Thread.CurrentThread != rtb.Dispatcher.Thread)
                                rtb.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate {
                                    bool bVideoOut = InitTestItems[i].IsOutVideo == "O" && error == 0;
                                    // The dialog asks about video only when the item expects video
                                    // and no error occurred, and in that case it allows ten times
                                    // the timeout.
                                    Views.ResultChkDialog chkDialog = new Views.ResultChkDialog(bVideoOut, InitTestItems[i].ItemName, bVideoOut ? g_TimerCount * 10 : g_TimerCount, defaultVideoType);
                                    // A handler is attached to each new dialog, and SetVideoStatus
                                    // stores the user's choice in g_OutVideoType. That field is
                                    // not reset between trials, so if no event is raised it keeps
                                    // the previous value.
                                    chkDialog.OnVideoCheckEvent += new Views.ResultChkDialog.VideoCheckEvent(SetVideoStatus);
                                    dlgresult = chkDialog.ShowDialog();
                                }));

                            // A trial passes only with error 0 and a reported type equal to the
                            // expected one. For example, 1A-02 with no error and a report of
                            // E_NoVideo passes, while a report of E_VideoSnow logs "Video Output
                            // Wrong" and fails.
                            if (error != 0 || g_OutVideoType != defaultVideoType)
                                Views.NavigationView.SetResult(i, false);
                            else
                                Views.NavigationView.SetResult(i, true);

                            TE_core.print_result(string.Format("\r\n================Test Item({0}) Iteration({1}) {2}===============\r\n", InitTestItems[i].ItemName, rep + 1, error == 0 ? (g_OutVideoType == defaultVideoType ? "Passed" : "Video Output Wrong") : "Failed"));
                            result = error == 0 ? (g_OutVideoType == defaultVideoType ? _Test_Result.Passed : _Test_Result.Failed) : _Test_Result.Failed;
                            // The trial entry points to its log file in the Log_ folder under the
                            // core's log path.
                            report.AddTestTrial(InitTestItems[i].ID, result, TE_core.GetLogPath() + @"\" + LogDir + @"\" + TE_core.GetLogFileName(), null);
                            // Once any trial of an item fails, TestResult stays "Failed" for the
                            // rest of its repeats; for example, three trials that pass, fail, pass
                            // leave "Failed".
                            InitTestItems[i].TestResult = InitTestItems[i].TestResult == "Failed" ? InitTestItems[i].TestResult : (error == 0 ? (g_OutVideoType == defaultVideoType ? "Passed" : "Failed") : "Failed");

                            // A dialog closed with false or null stops the whole run at once. The
                            // current item gets its report total but no table row, later items are
                            // skipped, and the report is not saved, yet the method still returns
                            // 0.
                            if (dlgresult != true)
                            {
                                report.SetTotalResult(InitTestItems[i].ID, result);
                                TE_core.release();
                                g_otp = otp;
                                SetStatusText("All tests are finished");
                                SetStartButtonStatus(true);
                                return 0;
                            }
                        }

                        // Adds one row per selected item after all its trials, holding the
                        // combined TestResult.
                        myRow = dataTable.NewRow();
                        myRow["ID"] = InitTestItems[i].ID;
                        myRow["Item"] = InitTestItems[i].ItemName;
                        myRow["Description"] = InitTestItems[i].ItemDesc;
                        myRow["Result"] = InitTestItems[i].TestResult;
                        myRow["TestNum"] = 1;
                        dataTable.Rows.Add(myRow);

                        // "Incomplete" matches none of these branches, so result keeps the value
                        // from the last trial, or from an earlier item when no trial ran.
                        if (InitTestItems[i].TestResult == "Passed")
                            result = _Test_Result.Passed;
                        else if (InitTestItems[i].TestResult == "Failed")
                            result = _Test_Result.Failed;
                        else if (InitTestItems[i].TestResult == "Warning")
                            result = _Test_Result.Warning;
                        report.SetTotalResult(InitTestItems[i].ID, result);
                        SetStatusText(InitTestItems[i].ItemName + " test is finished");
                    }
                    else
                    {
                        // Unselected items that have a function sequence still get a row, carrying
                        // whatever TestResult they held before this run.
                        myRow = dataTable.NewRow();
                        myRow["ID"] = InitTestItems[i].ID;
                        myRow["Item"] = InitTestItems[i].ItemName;
                        myRow["Description"] = InitTestItems[i].ItemDesc;
                        myRow["Result"] = InitTestItems[i].TestResult;
                        myRow["TestNum"] = 1;
                        dataTable.Rows.Add(myRow);
                    }
                }
            }

            // Releases the core and, when enabled, writes HDCP2x_Report.html into the Report_
            // folder under the log path.
            TE_core.release();
            if (g_IsGenerateReport) report.SaveReport(TE_core, TE_core.GetLogPath() + @"\" + ReportDir, "HDCP2x_Report.html");
            g_otp = otp;
            SetStatusText("All tests are finished");
            SetStartButtonStatus(true);
            return 0;

        }

        /// <summary>
        /// Ordered list of 32 items. Positions matter because the constructor binds function
        /// sequences by index, and SetFocusItem and NavigationView.SetResult use the same indexes.
        /// IsOutVideo "O" marks the entries that expect video (index 0, 1A-01, 1B-01 and 1B-07),
        /// and every entry starts unselected.
        /// </summary>
        static public TestItems[] InitTestItems = new TestItems[]
		{
            new TestItems()     { IsSelected = false,    ID = 0x101,  ItemName = "1A Downstream With Receiver",   ItemDesc = "",     IsOutVideo = "O", TestResult = "Incomplete" },
            new TestItems()     { IsSelected = false,    ID = 0x201,  ItemName = "1A-01",     ItemDesc = "Regular Procedure - With previously connected Receiver (With stored km)",     IsOutVideo = "O", TestResult = "Incomplete" },
            new TestItems()     { IsSelected = false,    ID = 0x202,  ItemName = "1A-02",     ItemDesc = "Regular Procedure - With newly connected Receiver (Without stored km)",     IsOutVideo = "X", TestResult = "Incomplete" },
            new TestItems()     { IsSelected = false,    ID = 0x203,  ItemName = "1A-03",     ItemDesc = "Regular Procedure - Receiver disconnect after AKE_Init",     IsOutVideo = "X", TestResult = "Incomplete" },
            new TestItems()     { IsSelected = false,    ID = 0x204,  ItemName = "1A-04",     ItemDesc = "Regular Procedure - Receiver disconnect after km",     IsOutVideo = "X", TestResult = "Incomplete" },
            new TestItems()     { IsSelected = false,    ID = 0x205,  ItemName = "1A-05",     ItemDesc = "Regular Procedure - Receiver disconnect after locality check",     IsOutVideo = "X", TestResult = "Incomplete" },
            new TestItems()     { IsSelected = false,    ID = 0x206,  ItemName = "1A-06",     ItemDesc = "Regular Procedure - Receiver disconnect after ks",     IsOutVideo = "X", TestResult = "Incomplete" },
            new TestItems()     { IsSelected = false,    ID = 0x20A,  ItemName = "1A-07",     ItemDesc = "Regular Procedure - Receiver sends REAUTH_REQ after ks",     IsOutVideo = "X", TestResult = "Incomplete" },
            new TestItems()     { IsSelected = false,    ID = 0x20B,  ItemName = "1A-08",     ItemDesc = "Irregular Procedure - Rx certificate not received",     IsOutVideo = "X", TestResult = "Incomplete" },
            new TestItems()     { IsSelected = false,    ID = 0x20C,  ItemName = "1A-09",     ItemDesc = "Irregular Procedure - Verify Receiver Certificate",     IsOutVideo = "X", TestResult = "Incomplete" },
            new TestItems()     { IsSelected = false,    ID = 0x20D,  ItemName = "1A-10",     ItemDesc = "Irregular Procedure - Invalid H' Invalid H'",     IsOutVideo = "X", TestResult = "Incomplete" },
            new TestItems()     { IsSelected = false,    ID = 0x20E,  ItemName = "1A-11",     ItemDesc = "Irregular Procedure - AKE_Send_H_prime timeout Not sending H' with Paired Receiver ID",     IsOutVideo = "X", TestResult = "Incomplete" },
            new TestItems()     { IsSelected = false,    ID = 0x301,  ItemName = "1A-11T1",   ItemDesc = "Irregular Procedure - Invalid H' Invalid H'",     IsOutVideo = "X", TestResult = "Incomplete" },
            
            new TestItems()     { IsSelected = false,    ID = 0x302,  ItemName = "1A-11T2",   ItemDesc = "Irregular Procedure - AKE_Send_H_prime timeout Not sending H' with Paired Receiver ID",     IsOutVideo = "X", TestResult = "Incomplete" },
            new TestItems()     { IsSelected = false,    ID = 0x304,  ItemName = "1A-11T3",   ItemDesc = "Irregular Procedure - AKE_Send_H_prime timeout Not sending H' with Unpaired Receiver ID",     IsOutVideo = "X", TestResult = "Incomplete" },
            
            new TestItems()     { IsSelected = false,    ID = 0x20F,  ItemName = "1A-12",     ItemDesc = "Irregular Procedure - Pairing Failure",     IsOutVideo = "X", TestResult = "Incomplete" },
            new TestItems()     { IsSelected = false,    ID = 0x210,  ItemName = "1A-13",     ItemDesc = "Irregular Procedure - Locality Failure Invalid L' Invalid L'",     IsOutVideo = "X", TestResult = "Incomplete" },
            new TestItems()     { IsSelected = false,    ID = 0x306,  ItemName = "1A-13T1",   ItemDesc = "Irregular Procedure - Locality Failure Invalid L' Invalid L'",     IsOutVideo = "X", TestResult = "Incomplete" },
            new TestItems()     { IsSelected = false,    ID = 0x307,  ItemName = "1A-13T2",   ItemDesc = "Irregular Procedure - Locality Failure time out Not sending L'",     IsOutVideo = "X", TestResult = "Incomplete" },

            new TestItems()     { IsSelected = false,    ID = 0x102,  ItemName = "1B Downstream With Repeater",   ItemDesc = "",     IsOutVideo = "X", TestResult = "Incomplete" },
            new TestItems()     { IsSelected = false,    ID = 0x211,  ItemName = "1B-01",     ItemDesc = "Regular Procedure - With Repeater",     IsOutVideo = "O", TestResult = "Incomplete" },
            new TestItems()     { IsSelected = false,    ID = 0x212,  ItemName = "1B-02",     ItemDesc = "Irregular Procedure - Timeout of Receiver ID list Not sending Receiver ID list",     IsOutVideo = "X", TestResult = "Incomplete" },
            new TestItems()     { IsSelected = false,    ID = 0x213,  ItemName = "1B-03",     ItemDesc = "Irregular Procedure - Verify V'",     IsOutVideo = "X", TestResult = "Incomplete" },
            new TestItems()     { IsSelected = false,    ID = 0x214,  ItemName = "1B-04",     ItemDesc = "Irregular Procedure - MAX_DEVS_EXCEEDED",     IsOutVideo = "X", TestResult = "Incomplete" },
            new TestItems()     { IsSelected = false,    ID = 0x215,  ItemName = "1B-05",     ItemDesc = "Irregular Procedure - MAX_CASCADE_EXCEEDED",     IsOutVideo = "X", TestResult = "Incomplete" },
            new TestItems()     { IsSelected = false,    ID = 0x216,  ItemName = "1B-06",     ItemDesc = "Irregular Procedure - Incorrect seq_num_V",     IsOutVideo = "X", TestResult = "Incomplete" },
            new TestItems()     { IsSelected = false,    ID = 0x217,  ItemName = "1B-07",     ItemDesc = "Regular Procedure - Re-authentication on HDCP_HPD",     IsOutVideo = "O", TestResult = "Incomplete" },
            new TestItems()     { IsSelected = false,    ID = 0x218,  ItemName = "1B-08",     ItemDesc = "Regular Procedure - Re-authentication on REAUTH_REQ",     IsOutVideo = "X", TestResult = "Incomplete" },
            new TestItems()     { IsSelected = false,    ID = 0x219,  ItemName = "1B-09",     ItemDesc = "Irregular Procedure - Rollover of seq_num_V",     IsOutVideo = "X", TestResult = "Incomplete" },
            new TestItems()     { IsSelected = false,    ID = 0x21A,  ItemName = "1B-10",     ItemDesc = "Irregular Procedure - Failure of Content Stream Management Sending Invalid M'",     IsOutVideo = "X", TestResult = "Incomplete" },
            new TestItems()     { IsSelected = false,    ID = 0x30B,  ItemName = "1B-10T0",   ItemDesc = "Irregular Procedure - Failure of Content Stream Management Sending Invalid M'",     IsOutVideo = "X", TestResult = "Incomplete" },
            new TestItems()     { IsSelected = false,    ID = 0x30C,  ItemName = "1B-10T1",   ItemDesc = "Irregular Procedure - Failure of Content Stream Management Not sending M'",     IsOutVideo = "X", TestResult = "Incomplete" },
		};

     
        /// <summary>
        /// Maps an item name to its ordered function sequence; run_sink runs only items whose names
        /// are keys here.
        /// </summary>
        public static Dictionary<string, ItemsFunc[]> ItemFunc = new Dictionary<string, ItemsFunc[]>();
        /// <summary>
        /// Single shared core; run_sink initializes it on each run and releases it on both normal
        /// exits.
        /// </summary>
        public static hdcp2xTE_core TE_core = new hdcp2xTE_core();
        public static bool g_TEInitialized = false;
        public static object Log_Win = null;
        public static object g_startbutton = null;
        public static object g_rtfItem = null;
        /// <summary>
        /// Trials per selected item; the default is 1.
        /// </summary>
        private static uint g_Repeat_Times = 1;
        /// <summary>
        /// Base dialog timeout; the default is 60.
        /// </summary>
        private static int g_TimerCount = 60;
        private static String g_SettingInfo = null;
        /// <summary>
        /// report, dataSet and dataTable are created by the first run_sink call and kept across
        /// later runs.
        /// </summary>
        private static HTMLReportEngine.Report report = null;
        private static DataSet dataSet = null;
        private static DataTable dataTable = null;
        private static bool g_IsGenerateReport = true;
        private static TextBlock g_StatusTextBlock = null;
        /// <summary>
        /// Stays -1 until SetFocusItem is called; until then SetControlHandler writes the generic
        /// "Transmitter Test" heading.
        /// </summary>
        private static int g_FocusItem = -1;

        /// <summary>
        /// Shared paragraphs whose colours the constructor sets only when the permission bit is on;
        /// run_sink moves them in and out of the log box.
        /// </summary>
        public static Paragraph[] newExternalParagraph = new Paragraph[]{
                new Paragraph(new Run("")),
                new Paragraph(new Run("")),
                new Paragraph(new Run(""))
        };

        /// <summary>
        /// OTP value carried from one run_sink call to the next.
        /// </summary>
        public static uint g_otp = 0;

        /// <summary>
        /// Private mask filled from the registry and exposed through GetPermissions.
        /// </summary>
        private static uint Permissions = 0;
        /// <summary>
        /// Last video type reported through SetVideoStatus; it starts at E_NoVideo.
        /// </summary>
        private static int g_OutVideoType = (int)_OutVideoTypeEnum.E_NoVideo;
        /// <summary>
        /// Values follow declaration order from 0, so E_NoVideo is 2. The ints that dialogs pass to
        /// SetVideoStatus are compared with these values.
        /// </summary>
        private enum _OutVideoTypeEnum : int
        {
            E_GoodVideoWithHDCP,
            E_VideoSnow,
            E_NoVideo,
            E_PartVideoMute,
        }
    }
}
