/*
 * Registers an HDCP 1.x transmitter test module with the Prism/Unity shell and runs the selected
 * transmitter test items on a shared test-equipment core. It records each result in the navigation
 * view, a DataTable and an HTML report. The constructor reads a permission value from the current
 * user's registry. Only when bit 0x400 is set does it colour the log paragraphs and fill ItemFunc,
 * which maps item names to sink function indices. Views hand over the log box, start button,
 * status text and run options through the static setters before calling run_sink. run_sink
 * initialises the core, walks InitTestItems in order, runs each selected item that has a handler
 * the set number of times, asks the operator to confirm video output, and saves the report at the
 * end. All state is static, so every instance and caller shares the same items, results and UI
 * handles.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Prism.Regions;
using Infrastructure;
using Infrastructure.Extensions;
using sysConverter = System.Convert;
using System.Runtime.InteropServices;
using HDCP1xBasic;
using Modules.Transmitter14.Views;

namespace Modules.Transmitter14
{
    /// <summary>
    /// Keeps all run state in static members. The constructor is the only code shown that fills
    /// ItemFunc and reads Permissions, so nothing can run until an instance has been created.
    /// </summary>
    public class TransmitterModule14 : ModuleBase
    {
        /// <summary>
        /// Items shown in the navigation view, in display order. ID puts a level in the high byte
        /// and a sequence in the low byte: (1 &lt;&lt; 8) + 1 = 257 is the group header "1A
        /// Downstream With Receiver", (2 &lt;&lt; 8) + 1 = 513 is test "1A-01" and (3 &lt;&lt; 8) +
        /// 1 = 769 is sub-case "1A-02a". IsOutVideo "O" turns on video checking for that item. Rows
        /// "1A-07 " (with a trailing space) and "1A-07" are different strings, so they are separate
        /// keys in ItemFunc.
        /// </summary>
        public static TestItems[] InitTestItems =
        {
            new TestItems { IsSelected = false, ID = (1 << 8) + 1, ItemName = "1A Downstream With Receiver", ItemDesc = "", IsOutVideo="O", TestResult = "Incomplete"},
            new TestItems { IsSelected = false, ID = (2 << 8) + 1, ItemName = "1A-01", ItemDesc = "Regular procedure: With HDMI-capable Receiver", IsOutVideo="O", TestResult = "Incomplete"},
            new TestItems { IsSelected = false, ID = (2 << 8) + 2, ItemName = "1A-02", ItemDesc = "Regular procedure: HDCP_HPD after writing Aksv", IsOutVideo="X", TestResult = "Incomplete"},
            new TestItems { IsSelected = false, ID = (3 << 8) + 1, ItemName = "1A-02a", ItemDesc = "Regular procedure: HDCP_HPD after writing Aksv - Source_CP&EDID_HPD = No, Physical HPD line", IsOutVideo="X", TestResult = "Incomplete"},
            new TestItems { IsSelected = false, ID = (3 << 8) + 2, ItemName = "1A-02b", ItemDesc = "Regular procedure: HDCP_HPD after writing Aksv - Source_CP&EDID_HPD = Yes, Physical HPD line", IsOutVideo="X", TestResult = "Incomplete"},
            new TestItems { IsSelected = false, ID = (3 << 8) + 3, ItemName = "1A-02c", ItemDesc = "Regular procedure: HDCP_HPD after writing Aksv - Source_CP&EDID_HPD = Yes, CP&EDID HPD signal", IsOutVideo="X", TestResult = "Incomplete"},
            new TestItems { IsSelected = false, ID = (2 << 8) + 3, ItemName = "1A-03", ItemDesc = "Regular procedure: HDCP_HPD after starting third part of authentication", IsOutVideo="O", TestResult = "Incomplete"},
            new TestItems { IsSelected = false, ID = (3 << 8) + 4, ItemName = "1A-03a", ItemDesc = "Regular procedure: HDCP_HPD after starting third part of authentication - Source_CP&EDID_HPD = No, Physical HPD line", IsOutVideo="X", TestResult = "Incomplete"},
            new TestItems { IsSelected = false, ID = (3 << 8) + 5, ItemName = "1A-03b", ItemDesc = "Regular procedure: HDCP_HPD after starting third part of authentication - Source_CP&EDID_HPD = Yes, Physical HPD line", IsOutVideo="X", TestResult = "Incomplete"},
            new TestItems { IsSelected = false, ID = (3 << 8) + 6, ItemName = "1A-03c", ItemDesc = "Regular procedure: HDCP_HPD after starting third part of authentication - Source_CP&EDID_HPD = Yes, CP&EDID HPD signal", IsOutVideo="X", TestResult = "Incomplete"},
            new TestItems { IsSelected = false, ID = (2 << 8) + 4, ItemName = "1A-04", ItemDesc = "Irregular procedure: (First Part of Authentication) HDCP port access", IsOutVideo="X", TestResult = "Incomplete"},
            new TestItems { IsSelected = false, ID = (2 << 8) + 5, ItemName = "1A-05", ItemDesc = "Irregular procedure: (First Part of Authentication) Verify Bksv", IsOutVideo="X", TestResult = "Incomplete"},
            new TestItems { IsSelected = false, ID = (2 << 8) + 6, ItemName = "1A-06", ItemDesc = "Irregular procedure: (First Part of Authentication) Verify R0'", IsOutVideo="X", TestResult = "Incomplete"},
            new TestItems { IsSelected = false, ID = (2 << 8) + 7, ItemName = "1A-07 ", ItemDesc = "Irregular procedure: (Third Part of Authentication) Verify Ri'", IsOutVideo="X", TestResult = "Incomplete"},
            new TestItems { IsSelected = false, ID = (3 << 8) + 7, ItemName = "1A-07", ItemDesc = "Irregular procedure: (Third Part of Authentication) Verify return of incorrect Ri'", IsOutVideo="X", TestResult = "Incomplete"},
            new TestItems { IsSelected = false, ID = (3 << 8) + 8, ItemName = "1A-07a", ItemDesc = "Irregular procedure: (Third Part of Authentication) Verify not return of Ri'", IsOutVideo="X", TestResult = "Incomplete"},
            new TestItems { IsSelected = false, ID = (2 << 8) + 8, ItemName = "1A-08", ItemDesc = "Irregular procedure: SRM", IsOutVideo="X", TestResult = "Incomplete"},
            new TestItems { IsSelected = false, ID = (2 << 8) + 9, ItemName = "1A-09", ItemDesc = "Regular procedure: With DVI Receiver", IsOutVideo = "O", TestResult = "Incomplete"},
            new TestItems { IsSelected = false, ID = (1 << 8) + 2, ItemName = "1B Downstream With Repeater", ItemDesc = "", IsOutVideo="X", TestResult = "Incomplete"},
            new TestItems { IsSelected = false, ID = (2 << 8) + 17, ItemName = "1B-01", ItemDesc = "Regular procedure: With Repeater", IsOutVideo="X", TestResult = "Incomplete"},
            new TestItems { IsSelected = false, ID = (3 << 8) + 9,ItemName = "1B-01a", ItemDesc = "Regular procedure: With Repeater - DEVICE_COUNT!=0", IsOutVideo="O", TestResult = "Incomplete"},
            new TestItems { IsSelected = false, ID = (3 << 8) + 10, ItemName = "1B-01b", ItemDesc = "Regular procedure: With Repeater - DEVICE_COUNT=0", IsOutVideo="O", TestResult = "Incomplete"},
            new TestItems { IsSelected = false, ID = (2 << 8) + 18, ItemName = "1B-02", ItemDesc = "Regular procedure: HDCP_HPD after reading R0'", IsOutVideo="X", TestResult = "Incomplete"},
            new TestItems { IsSelected = false, ID = (3 << 8) + 11, ItemName = "1B-02a", ItemDesc = "Regular procedure: HDCP_HPD after reading R0' - Source_CP&EDID_HPD = No, Physical HPD line", IsOutVideo="X", TestResult = "Incomplete"},
            new TestItems { IsSelected = false, ID = (3 << 8) + 12, ItemName = "1B-02b", ItemDesc = "Regular procedure: HDCP_HPD after reading R0' - Source_CP&EDID_HPD = Yes, Physical HPD line", IsOutVideo="X", TestResult = "Incomplete"},
            new TestItems { IsSelected = false, ID = (3 << 8) + 13, ItemName = "1B-02c", ItemDesc = "Regular procedure: HDCP_HPD after reading R0' - Source_CP&EDID_HPD = Yes, CP&EDID HPD signal", IsOutVideo="X", TestResult = "Incomplete"},
            new TestItems { IsSelected = false, ID = (2 << 8) + 19, ItemName = "1B-03", ItemDesc = "Irregular procedure: (Second Part of Authentication) Timeout of KSV list READY", IsOutVideo="X", TestResult = "Incomplete"},
            new TestItems { IsSelected = false, ID = (2 << 8) + 20, ItemName = "1B-04", ItemDesc = "Irregular procedure: (Second Part of Authentication) Verify V'", IsOutVideo="X", TestResult = "Incomplete"},
            new TestItems { IsSelected = false, ID = (3 << 8) + 14, ItemName = "1B-04a", ItemDesc = "Irregular procedure: (Second Part of Authentication) Verify V' - DEVICE_COUNT!=0", IsOutVideo="X", TestResult = "Incomplete"},
            new TestItems { IsSelected = false, ID = (3 << 8) + 15, ItemName = "1B-04b", ItemDesc = "Irregular procedure: (Second Part of Authentication) Verify V' - DEVICE_COUNT=0", IsOutVideo="X", TestResult = "Incomplete"},
            new TestItems { IsSelected = false, ID = (2 << 8) + 21, ItemName = "1B-05", ItemDesc = "Irregular procedure: (Second Part of Authentication) MAX_DEVS_EXCEEDED", IsOutVideo="X", TestResult = "Incomplete"},
            new TestItems { IsSelected = false, ID = (2 << 8) + 22, ItemName = "1B-06", ItemDesc = "Irregular procedure: (Second Part of Authentication) MAX_CASCADE_EXCEEDED", IsOutVideo="X", TestResult = "Incomplete"},  
        };
        
        /// <summary>
        /// Maps an ItemName to the steps run_sink runs in order, stopping at the first nonzero
        /// return. Only items that have a key are ever run or written to the result table.
        /// </summary>
        public static Dictionary<string, ItemsFunc[]> ItemFunc = new Dictionary<string, ItemsFunc[]>();
        /// <summary>
        /// Shared core used for every run. run_sink replaces it only when it is null, and
        /// Get_TECore hands the same instance to outside callers.
        /// </summary>
        public static hdcp1xTE_core TE_core = new hdcp1xTE_core();
        /// <summary>
        /// Set to true after the core initialises. run_sink resets it to false at the start of
        /// every call.
        /// </summary>
        public static Boolean g_TEInitialized = false;

        /// <summary>
        /// Must hold the RichTextBox used for logging. run_sink casts it and also passes it to
        /// hdcp1xTE_init.
        /// </summary>
        public static object Log_Win = null;
        public static object g_startbutton = null;
        public static object g_rtfItem = null;

        /// <summary>
        /// Number of iterations per selected item. With 0, a selected item still gets its results
        /// reset and a table row, but no test runs.
        /// </summary>
        private static uint g_Repeat_Times = 1;
        /// <summary>
        /// Base timeout for the result dialog. It is multiplied by 10 when video is expected and no
        /// error occurred, so 60 becomes 600.
        /// </summary>
        private static int g_TimerCount = 60;

        /// <summary>
        /// Text written at the top of each iteration's result log. When it is null, the
        /// concatenation adds nothing.
        /// </summary>
        private static String g_SettingInfo = null;

        /// <summary>
        /// The report, dataSet and dataTable are created on the first run_sink call and reused
        /// afterwards. Only the table's rows are cleared between runs.
        /// </summary>
        private static HTMLReportEngine14.Report report = null;
        private static DataSet dataSet = null;
        private static DataTable dataTable = null;
        /// <summary>
        /// Checked only at the normal end of run_sink. If the operator stops the run from the
        /// dialog, no report is saved.
        /// </summary>
        private static Boolean g_IsGenerateReport = true;

        private static TextBlock g_StatusTextBlock = null;

        /// <summary>
        /// Index into InitTestItems used by SetControlHandler. A negative value means no item is in
        /// focus.
        /// </summary>
        private static int g_FocusItem = -1;

        /// <summary>
        /// Paragraphs placed at the top of the log box. Index 0 marks the start of a run, and
        /// indexes 1 and 2 alternate between iterations so a new iteration is visible. Their
        /// colours are set only in the constructor, after the permission check.
        /// </summary>
        public static Paragraph[] newExternalParagraph = 
        {
            new Paragraph(new Run("")),
            new Paragraph(new Run("")),
            new Paragraph(new Run(""))
        };

        /// <summary>
        /// Holds the last OTP value parsed during a run, written back at the end. It is the
        /// starting value for the local otp in the next run.
        /// </summary>
        public static UInt32 g_otp = 0x00000000;

        /// <summary>
        /// Read once from the registry by the constructor. Bit 0x400 decides whether handlers and
        /// views are set up at all.
        /// </summary>
        private static UInt32 Permissions = 0;

        /// <summary>
        /// Values 0 to 3. SetVideoStatus receives plain ints that run_sink compares against these.
        /// </summary>
        private enum _OutVideoTypeEnum {E_GoodVideoWithHDCP = 0, E_VideoSnow, E_NoVideo, E_PartVideoMute};
        /// <summary>
        /// Video type the operator reported through the result dialog. It keeps its previous value
        /// whenever no dialog is shown.
        /// </summary>
        private static int g_OutVideoType = (int)_OutVideoTypeEnum.E_NoVideo;

        /// <summary>
        /// Reads Permissions and, when allowed, builds the handler table. Because ItemFunc is
        /// static, creating a second instance reassigns the same keys.
        /// </summary>
        public TransmitterModule14(IUnityContainer container, IRegionManager regionManager) : base(container, regionManager){

            // Opens HKCU\SOFTWARE\HDCP for writing. If that key is missing, SubKey2 is null,
            // Permissions stays 0 and the early return below skips all setup.
            Microsoft.Win32.RegistryKey HWKey = Microsoft.Win32.Registry.CurrentUser;
            Microsoft.Win32.RegistryKey SubKey1 =  HWKey.OpenSubKey("SOFTWARE", Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree);
            Microsoft.Win32.RegistryKey SubKey2 = SubKey1.OpenSubKey("HDCP", true);

            if (SubKey2 != null){
                // A DWORD value converts directly. A string value must hold decimal digits for
                // Convert.ToUInt32 to accept it.
                Permissions = sysConverter.ToUInt32(SubKey2.GetValue("Permissions" ,""));
            }

            HWKey.Close();

            // Without bit 0x400, ItemFunc stays empty. run_sink then runs nothing and writes no
            // rows, and the views below are not registered.
            if ((Permissions & 0x400) == 0) return;

            newExternalParagraph[0].Foreground = Brushes.Black;
            newExternalParagraph[0].Background = Brushes.LightGray;
            newExternalParagraph[1].Foreground = Brushes.Black;
            newExternalParagraph[1].Background = Brushes.LightSkyBlue;
            newExternalParagraph[2].Foreground = Brushes.Black;
            newExternalParagraph[2].Background = Brushes.LightSeaGreen;
            int idx = 0;

            idx++;
            // Handlers are paired with test items by array position, not by name: idx walks
            // InitTestItems in order and each bare idx++ passes over a row that gets no handler.
            // For example, the first skip passes index 0, so index 1 ("1A-01") gets sink_1A_01,
            // and the next skip passes index 2 ("1A-02"). Inserting, removing or reordering a row
            // in InitTestItems shifts every later pairing.
            ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{ new ItemsFunc{ Dir = "tx", Func_Indx = SinkFunc_Indx.sink_1A_01, OTP = "0"}};
            idx++;
            ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{ new ItemsFunc{ Dir = "tx", Func_Indx = SinkFunc_Indx.sink_1A_02a, OTP = "0"}};
            ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{ new ItemsFunc{ Dir = "tx", Func_Indx = SinkFunc_Indx.sink_1A_02b, OTP = "0"}};
            ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{ new ItemsFunc{ Dir = "tx", Func_Indx = SinkFunc_Indx.sink_1A_02c, OTP = "0"}};
            idx++;
            ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{ new ItemsFunc{ Dir = "tx", Func_Indx = SinkFunc_Indx.sink_1A_03a, OTP = "0"}};
            ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{ new ItemsFunc{ Dir = "tx", Func_Indx = SinkFunc_Indx.sink_1A_03b, OTP = "0"}};
            ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{ new ItemsFunc{ Dir = "tx", Func_Indx = SinkFunc_Indx.sink_1A_03c, OTP = "0"}};
            ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{ new ItemsFunc{ Dir = "tx", Func_Indx = SinkFunc_Indx.sink_1A_04, OTP = "0"}};
            ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{ new ItemsFunc{ Dir = "tx", Func_Indx = SinkFunc_Indx.sink_1A_05, OTP = "0"}};
            ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{ new ItemsFunc{ Dir = "tx", Func_Indx = SinkFunc_Indx.sink_1A_06, OTP = "0"}};
            // This skip passes index 13, the row "1A-07 " with a trailing space, so "1A-07" at
            // index 14 gets sink_1A_07 and "1A-07 " has no handler.
            idx++;
            ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{ new ItemsFunc{ Dir = "tx", Func_Indx = SinkFunc_Indx.sink_1A_07, OTP = "0"}};
            ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{ new ItemsFunc{ Dir = "tx", Func_Indx = SinkFunc_Indx.sink_1A_07a, OTP = "0"}};
            ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{ new ItemsFunc{ Dir = "tx", Func_Indx = SinkFunc_Indx.sink_1A_08, OTP = "0"}};
            ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{ new ItemsFunc{ Dir = "tx", Func_Indx = SinkFunc_Indx.sink_1A_09, OTP = "0"}};
            // These two skips pass the 1B group header (index 18) and "1B-01" (index 19), so
            // "1B-01a" at index 20 gets sink_1B_01a.
            idx++;
            idx++;
            ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{ new ItemsFunc{ Dir = "tx", Func_Indx = SinkFunc_Indx.sink_1B_01a, OTP = "0"}};
            ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{ new ItemsFunc{ Dir = "tx", Func_Indx = SinkFunc_Indx.sink_1B_01b, OTP = "0"}};
            idx++;
            ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{ new ItemsFunc{ Dir = "tx", Func_Indx = SinkFunc_Indx.sink_1B_02a, OTP = "0"}};
            ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{ new ItemsFunc{ Dir = "tx", Func_Indx = SinkFunc_Indx.sink_1B_02b, OTP = "0"}};
            ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{ new ItemsFunc{ Dir = "tx", Func_Indx = SinkFunc_Indx.sink_1B_02c, OTP = "0"}};
            ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{ new ItemsFunc{ Dir = "tx", Func_Indx = SinkFunc_Indx.sink_1B_03, OTP = "0"}};
            // This skip passes "1B-04" at index 27, so "1B-04a" at index 28 gets sink_1B_04a.
            idx++;
            ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{ new ItemsFunc{ Dir = "tx", Func_Indx = SinkFunc_Indx.sink_1B_04a, OTP = "0"}};
            ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{ new ItemsFunc{ Dir = "tx", Func_Indx = SinkFunc_Indx.sink_1B_04b, OTP = "0"}};
            ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{ new ItemsFunc{ Dir = "tx", Func_Indx = SinkFunc_Indx.sink_1B_05, OTP = "0"}};
            // Uses index 31, the last row of InitTestItems. A row added after it gets no handler
            // unless a matching line is added here.
            ItemFunc[InitTestItems[idx++].ItemName] = new ItemsFunc[]{ new ItemsFunc{ Dir = "tx", Func_Indx = SinkFunc_Indx.sink_1B_06, OTP = "0"}};
        }

        /// <summary>
        /// Uses the same permission bit as the constructor and RegisterViewsAndTypes, so without it
        /// the module adds nothing to the shell.
        /// </summary>
        protected override void InitializeModule()
        {
            if ((Permissions & 0x400) != 0)
                RegionManager.RegisterViewWithRegion(RegionNames.NavigationRegion, typeof(Views.NavigationView));
        }

        protected override void RegisterViewsAndTypes()
        {
            if ((Permissions & 0x400) != 0)
                Container.RegisterNavigationType(typeof(Views.HomeView));
        }

        /// <summary>
        /// Returns the shared array itself, not a copy. IsSelected values that callers set on it
        /// are the ones run_sink reads.
        /// </summary>
        public static TestItems[] GetTestItems(){
            return InitTestItems;
        }

        /// <summary>
        /// run_sink reads this on each check of its iteration loop.
        /// </summary>
        public static void Set_Repeat_Times(uint rep_times){
            g_Repeat_Times = rep_times;
        }

        public static void Set_TimerCount(int timercnt){
            g_TimerCount = timercnt;
        }

        public static void SettingInfo(String settinginfo){
            g_SettingInfo = settinginfo;
        }

        /// <summary>
        /// Controls only the SaveReport call at the normal end of run_sink.
        /// </summary>
        public static void SetIsGenerateReport(Boolean IsGenerateReport){
            g_IsGenerateReport = IsGenerateReport;
        }


        /// <summary>
        /// run_sink sets g_TEInitialized to false before it tests it, so a value set here does not
        /// let the core skip initialisation.
        /// </summary>
        public static void SetTEInitialized(Boolean bTEInitialized){
            g_TEInitialized = bTEInitialized;
        }

        public static void SetStatusTextBlock(TextBlock txtblk){
            g_StatusTextBlock = txtblk;
        }

        /// <summary>
        /// Does nothing until SetStatusTextBlock has been called. From a worker thread it blocks in
        /// Dispatcher.Invoke until the UI thread has set the text.
        /// </summary>
        public static void SetStatusText(string txt){

            if (g_StatusTextBlock != null)
            {
                if (System.Threading.Thread.CurrentThread != g_StatusTextBlock.Dispatcher.Thread)
                {
                    // update the label from the dispatcher thread.
                    g_StatusTextBlock.Dispatcher.Invoke(DispatcherPriority.DataBind, new Action(delegate()
                    {
                        g_StatusTextBlock.Text = txt;
                    }
                    ));
                }
                else
                {
                    // we are already in the dispatcher thread
                    g_StatusTextBlock.Text = txt;
                }
            }

        }

        /// <summary>
        /// Must be -1 or a valid InitTestItems index, because SetControlHandler indexes the array
        /// with it.
        /// </summary>
        public static void SetFocusItem(int itemNum){
            g_FocusItem = itemNum;
        }

        // This is for Trigger Test can call from outside.
        public static hdcp1xTE_core Get_TECore()
        {
            return TE_core;
        }

        /// <summary>
        /// The object must be a RichTextBox, because run_sink casts it directly.
        /// </summary>
        public static void SetLogHandler(object LogHandler){
            Log_Win = LogHandler;
        }

        public static void SetStartButtonHandler(object StartButton){
            g_startbutton = StartButton;
        }

        /// <summary>
        /// Does nothing when no button is stored. A stored object that is not a Button makes the
        /// as-cast yield null, and the access then throws. run_sink calls this to disable the
        /// button while tests run and to enable it on each of its returns after that point.
        /// </summary>
        public static void SetStartButtonStatus(Boolean bEnable)
        {
            if (g_startbutton == null) return;
            if (System.Threading.Thread.CurrentThread != (g_startbutton as Button).Dispatcher.Thread)
            {
                // update the button from the dispatcher thread.
                (g_startbutton as Button).Dispatcher.Invoke(DispatcherPriority.DataBind, new Action(delegate()
                {
                    (g_startbutton as Button).IsEnabled = bEnable;
                }
                ));
            }
            else
            {
                // we are already in the dispatcher thread
                (g_startbutton as Button).IsEnabled = bEnable;
            }
        }

        /// <summary>
        /// Stores the box and immediately appends the focused item's name and description, or a
        /// plain title when no item is in focus. rtfItem must be a RichTextBox.
        /// </summary>
        public static void SetControlHandler(object rtfItem){
            g_rtfItem = rtfItem;

            if (g_FocusItem >= 0)
            {
                ((System.Windows.Controls.RichTextBox)g_rtfItem).AppendText(String.Format("Item <{0}>: {1}\r\n", InitTestItems[g_FocusItem].ItemName, InitTestItems[g_FocusItem].ItemDesc));
            }
            else
            {
                ((System.Windows.Controls.RichTextBox)g_rtfItem).AppendText(String.Format("Transmitter Test"));
            }
        }

        public static object GetControlHandler(){
            return g_rtfItem;
        }

        public static UInt32 GetPermissions()
        {
            return Permissions;
        }

        /// <summary>
        /// Subscribed to each result dialog's OnVideoCheckEvent, so the operator's choice lands in
        /// g_OutVideoType before run_sink compares it with the expected type.
        /// </summary>
        public static void SetVideoStatus(int VideoType){

            g_OutVideoType = VideoType;

        }

        /// <summary>
        /// Returns true only when a report or log folder for the current device already exists and
        /// the operator answers No to overwriting it. It returns false when neither folder exists,
        /// when TE_core is null, or when the operator answers Yes. The folder names are built the
        /// same way as in run_sink so both check the same paths.
        /// </summary>
        public static Boolean CheckExistDirectory()
        {
            String rptpath = "";
            String logpath = "";
            String rptfile = "";
            String logfile = "";

            Boolean rptexist = false;
            Boolean logexist = false;

            Boolean bBackup = false;

            if (TE_core != null)
            {
                // Characters that Windows forbids in file names become '_'. For example, company
                // "A/B" and model "X:1" give "A_B_X_1".
                String CompanyName_ModelNum = TE_core.GetCompanyName() + "_" + TE_core.GetProductModelNumber();

                //Remove specific characters
                CompanyName_ModelNum = CompanyName_ModelNum.Replace("<", "_");
                CompanyName_ModelNum = CompanyName_ModelNum.Replace(">", "_");
                CompanyName_ModelNum = CompanyName_ModelNum.Replace(":", "_");
                CompanyName_ModelNum = CompanyName_ModelNum.Replace("\"", "_");
                CompanyName_ModelNum = CompanyName_ModelNum.Replace("/", "_");
                CompanyName_ModelNum = CompanyName_ModelNum.Replace("\\", "_");
                CompanyName_ModelNum = CompanyName_ModelNum.Replace("|", "_");
                CompanyName_ModelNum = CompanyName_ModelNum.Replace("?", "_");
                CompanyName_ModelNum = CompanyName_ModelNum.Replace("*", "_");

                rptfile = "Report_" + CompanyName_ModelNum;
                logfile = "Log_" + CompanyName_ModelNum;

                logpath = TE_core.GetLogPath() + "\\" + logfile;
                logexist = System.IO.Directory.Exists(logpath);

                rptpath = TE_core.GetLogPath() + "\\" + rptfile;
                rptexist = System.IO.Directory.Exists(rptpath);
            }

            if (rptexist == false && logexist == false)
            {
                bBackup = false;
            }
            else
            {
                // When both folders exist, the prompt names only the log folder, but the answer
                // applies to both.
                if (Xceed.Wpf.Toolkit.MessageBox.Show(String.Format("Overwrite the existing directory({0})?", logexist == true ? logpath : rptpath),
                                                                   "Warning",
                                                                   System.Windows.MessageBoxButton.YesNo
                                    ) == MessageBoxResult.Yes) bBackup = false;
                else bBackup = true;
            }

            return bBackup;
        }

        /// <summary>
        /// Returns 0 when the run completes or the operator stops it from the dialog. It returns 1
        /// for an unknown dut or a failed hdcp1xTE_init, and passes through any nonzero code from
        /// TE_core.init. It expects Log_Win to be set and is built to run off the UI thread, since
        /// the log clearing and the result dialog happen only inside Dispatcher.Invoke.
        /// </summary>
        public static UInt32 run_sink(string dut, UInt32 iter = 1, UInt32 special_mode = 0)
        {

            // Special return codes from TE_CallSinkFunc. TestSkip marks an iteration as skipped
            // and TestCheck as not judged; any other nonzero code is a failure.
            UInt32 TestSkip = 0x00100000;
            UInt32 TestCheck = 0x01000000;

            HTMLReportEngine14.Field f = null;

            if (dataSet == null) {
                dataSet = new DataSet();
            }

            if (dataTable == null) {
                // Columns match the report fields plus ID and TestNum. TestNum is 1 on every row,
                // and the chart uses it as its value field.
                dataTable = new DataTable("HDCP2xTestTbl");
                dataTable.Columns.Add(new DataColumn("ID", Type.GetType("System.Int32")));
                dataTable.Columns.Add(new DataColumn("Item", Type.GetType("System.String")));
                dataTable.Columns.Add(new DataColumn("Description", Type.GetType("System.String")));
                dataTable.Columns.Add(new DataColumn("Result", Type.GetType("System.String")));
                dataTable.Columns.Add(new DataColumn("TestNum", Type.GetType("System.Int32")));
        
                dataSet.Tables.Add(dataTable);
            }
            else
            {
                // On later runs, clearing the rows keeps the table, and so the report source,
                // limited to the current run.
                dataTable.Rows.Clear();
            }

            // The report fields are added only when the report is first created. Later runs reuse
            // the same report object and update its settings below.
            if (report == null) {
                report = new HTMLReportEngine14.Report();
                f = new HTMLReportEngine14.Field("Item", "Item"); report.ReportFields.Add(f);
                f = new HTMLReportEngine14.Field("Description", "Description"); report.ReportFields.Add(f);
                f = new HTMLReportEngine14.Field("Result", "Result"); report.ReportFields.Add(f);
            }

            report.ReportTitle = "HDCP1.x Report(BetaVersion_2.10_Beta_1)";
            report.ReportFont = "Arial";
            report.IncludeChart = true;
            report.ChartTitle = "Test Result Statistic";
            report.ChartChangeOnField = "Result";
            report.ChartValueField = "TestNum";
            report.ChartLabelHeader = "Status";
            report.ReportSource = dataSet;

            // Log_Win must already be set. The box is cleared and marked with paragraph 0 only
            // when this runs off the dispatcher thread.
            var rtb = (RichTextBox)Log_Win;
            if (System.Threading.Thread.CurrentThread != rtb.Dispatcher.Thread) {
                // update the label from the dispatcher thread.
                rtb.Dispatcher.Invoke(DispatcherPriority.DataBind, new Action(delegate()
                {
                    // Code to update the FlowDocument <fd> with Run <r>
                    rtb.Document.Blocks.Clear();
                    rtb.Document.Blocks.Add(newExternalParagraph[0]);
                    rtb.AppendText("\r\n");
                }
                ));
            }

            if (TE_core == null){
                TE_core = new hdcp1xTE_core();
            }

            String rptfile = "";
            String logfile = "";

            // Same replacements as CheckExistDirectory, in a different order, so both produce the
            // same folder name.
            String CompanyName_ModelNum = TE_core.GetCompanyName() + "_" + TE_core.GetProductModelNumber();

            //Remove specific characters
            CompanyName_ModelNum = CompanyName_ModelNum.Replace("?", "_");
            CompanyName_ModelNum = CompanyName_ModelNum.Replace("/", "_");
            CompanyName_ModelNum = CompanyName_ModelNum.Replace("\\", "_");
            CompanyName_ModelNum = CompanyName_ModelNum.Replace("|", "_");
            CompanyName_ModelNum = CompanyName_ModelNum.Replace("*", "_");
            CompanyName_ModelNum = CompanyName_ModelNum.Replace("<", "_");
            CompanyName_ModelNum = CompanyName_ModelNum.Replace(">", "_");
            CompanyName_ModelNum = CompanyName_ModelNum.Replace(":", "_");
            CompanyName_ModelNum = CompanyName_ModelNum.Replace("\"", "_");

            rptfile = "Report_" + CompanyName_ModelNum;
            logfile = "Log_" + CompanyName_ModelNum;

            UInt32 error = 0;

            // Because of this reset, the first branch below runs on every call and the core is
            // initialised again for each run.
            g_TEInitialized = false;

            if (g_TEInitialized == false)
            {
                // The log folder is Log_<company>_<model>. A failure here returns 1 before the
                // start button is disabled or any result is reset.
                if (TE_core.hdcp1xTE_init("sink", Log_Win, null, logfile, "TransmitterInitLog.txt") != 0) return 1;

                TE_core.TE_configure(1);
               
                error = TE_core.init("");
                if (error != 0) return error;
                g_TEInitialized = true;
            }
            else
            {
                if (TE_core.hdcp1xTE_init("sink", Log_Win, null, logfile, "TransmitterInitLog.txt") != 0) return 1;
                TE_core.print_log("TE has been initialized!!\r\n");
            }

            UInt32 otp = g_otp;
            int i, j;
            int index = 0;
            int defaultVideoType = (int)_OutVideoTypeEnum.E_NoVideo;

            // dut must be exactly "source" or "repeater". Any other value logs a message and
            // returns 1 without touching the items.
            if (dut != "source" && dut != "repeater")
            {
                TE_core.print_log(String.Format("You have to choose between \"sink\" or \"repeater\"\r\n"));
                return 1;
            }
            else
            {
                // Resets every selected item, including headers and items without handlers, so the
                // navigation view shows them as pending before any test starts.
                for (i = 0; i < InitTestItems.Length; i++)
                {
                    if (InitTestItems[i].IsSelected == true)
                    {
                        NavigationView.SetResult(i, null, false);
                        InitTestItems[i].TestResult = "Incomplete";
                    }
                }

                SetStartButtonStatus(false);

                HTMLReportEngine14._Test_Result Itemresult = HTMLReportEngine14._Test_Result._Incomplete;

                for (i = 0; i < InitTestItems.Length; i++)
                {
                    // Headers and parent rows such as "1A-02" have no ItemFunc key. They are never
                    // run and get no table row, even when selected.
                    if (!ItemFunc.ContainsKey(InitTestItems[i].ItemName)) continue;

                    if (InitTestItems[i].IsSelected == true)
                    {
                        report.AddTestItem(InitTestItems[i].ID, InitTestItems[i].ItemName, InitTestItems[i].ItemDesc, 20);

                        SetStatusText(String.Format("{0} test is running", InitTestItems[i].ItemName));

                        error = 0;

                        if (System.Threading.Thread.CurrentThread != rtb.Dispatcher.Thread)
                        {
                            rtb.Dispatcher.Invoke(DispatcherPriority.DataBind, new Action(delegate()
                            {
                                rtb.Document.Blocks.Clear();
                            }
                            ));
                        }

                        // index counts iterations across all items, not per item. Iteration 1
                        // shows paragraph 2 and iteration 2 shows paragraph 1, so consecutive
                        // iterations alternate colours.
                        for (j = 0; j < g_Repeat_Times; j++)
                        {
                            index++;

                            if (System.Threading.Thread.CurrentThread != rtb.Dispatcher.Thread)
                            {
                                rtb.Dispatcher.Invoke(DispatcherPriority.DataBind, new Action(delegate()
                                {
                                    rtb.Document.Blocks.Clear();
                                    GC.Collect();
                                    GC.WaitForPendingFinalizers();
                                    if (index % 2 == 0)
                                        rtb.Document.Blocks.Add(newExternalParagraph[1]);
                                    else
                                        rtb.Document.Blocks.Add(newExternalParagraph[2]);
                                    rtb.AppendText("\r\n");
                                }
                                ));
                            }

                            Itemresult = HTMLReportEngine14._Test_Result._Incomplete;
                            // Each iteration gets its own log file, for example "1A-01_1.txt" for
                            // the first iteration of 1A-01.
                            TE_core.createlogfile(String.Format(InitTestItems[i].ItemName + "_{0}.txt", j+1));
                            TE_core.print_result(String.Format("Test Time:{0} (BetaVersion_2.10_Beta_1)\r\n", DateTime.Now));
                            TE_core.print_result(String.Format(g_SettingInfo + "\r\n================Test Item({0}) Iteration({1}) Begin===============\r\n", InitTestItems[i].ItemName, j + 1));

                            TE_core.SetLogRealTime(true);
                            // Video checking is on only for items whose IsOutVideo is "O", such as
                            // "1A-01" and "1B-01a".
                            TE_core.SetCheckingVideo((InitTestItems[i].IsOutVideo == "O") ? true : false);

                            for (int k = 0; k < ItemFunc[InitTestItems[i].ItemName].Length; k++)
                            {
                                // OTP strings are parsed as hexadecimal, so "0" gives 0 and "1A"
                                // would give 26. A step that returns nonzero ends the remaining
                                // steps for this iteration.
                                otp = Convert.ToUInt32(ItemFunc[InitTestItems[i].ItemName][k].OTP, 16);
                                error = TE_core.TE_CallSinkFunc((UInt32)ItemFunc[InitTestItems[i].ItemName][k].Func_Indx, String.Empty, otp, 1);
                                if (error != 0)
                                {
                                    break;
                                }
                            }
                            TE_core.SetLogRealTime(true);

                            TE_core.print_result("\r\n");
                            // Preliminary result before the dialog. A video-checked item with no
                            // error gets no result here, because its pass or fail depends on the
                            // operator's answer.
                            if (error != TestSkip)
                            {
                                if (error == TestCheck)
                                {
                                    NavigationView.SetResult(i, false, true);
                                }
                                else if (error != 0)
                                {
                                    NavigationView.SetResult(i, false, false);
                                }
                                else if (!TE_core.GetCheckingVideo())
                                {
                                    NavigationView.SetResult(i, true, false);
                                }
                            }

                            // The expected video type is E_GoodVideoWithHDCP (0) when video is
                            // being checked, otherwise E_NoVideo (2). The operator's choice must
                            // equal it for a pass.
                            defaultVideoType = TE_core.GetCheckingVideo() ? (int)_OutVideoTypeEnum.E_GoodVideoWithHDCP : (int)_OutVideoTypeEnum.E_NoVideo;

                            Boolean? dlgresult = true;

                            // Dispatcher.Invoke runs the delegate synchronously, so the captured i
                            // and error still hold this iteration's values when the dialog is
                            // built. When run_sink itself runs on the UI thread, no dialog appears
                            // and dlgresult stays true.
                            if (System.Threading.Thread.CurrentThread != rtb.Dispatcher.Thread)
                            {
                                // update the label from the dispatcher thread.
                                rtb.Dispatcher.Invoke(DispatcherPriority.DataBind, new Action(delegate()
                                    {
                                        int showdlg;
                                        if (TE_core.GetCheckingVideo() && error == 0)
                                            showdlg = (int)_OutVideoTypeEnum.E_GoodVideoWithHDCP;
                                        else
                                            showdlg = (int)_OutVideoTypeEnum.E_NoVideo;

                                        // The first argument is true only when video is expected
                                        // and the steps succeeded. In that case the timeout is
                                        // g_TimerCount * 10, for example 600 for the default 60;
                                        // otherwise it is g_TimerCount.
                                        ResultChkDialog dlg = new ResultChkDialog((showdlg == (int)_OutVideoTypeEnum.E_GoodVideoWithHDCP), InitTestItems[i].ItemName, TE_core.GetCheckingVideo() && error == 0 ? g_TimerCount * 10 : g_TimerCount, defaultVideoType);

                                        dlg.OnVideoCheckEvent += SetVideoStatus;
                                        dlgresult = dlg.ShowDialog();
                                    }
                                ));
                            }

                            // Final result for the iteration: a pass needs error 0 and an
                            // operator-reported video type equal to defaultVideoType. TestCheck
                            // marks the item as not judged, and TestSkip leaves it unchanged.
                            if (error != TestSkip){
                                if (error == TestCheck)
                                {
                                    NavigationView.SetResult(i, false, true);
                                }
                                else if (error != 0 || g_OutVideoType != defaultVideoType)
                                {
                                    NavigationView.SetResult(i, false, false);
                                }
                                else
                                {
                                    NavigationView.SetResult(i, true, false);
                                }
                            }

                            // For example, error 0 with a matching video type logs "Passed", error
                            // 0 with a mismatch logs "Video Output Wrong", and TestCheck logs "Not
                            // Judged".
                            TE_core.print_result(String.Format("\r\n================Test Item({0}) Iteration({1}) {2}===============\r\n", InitTestItems[i].ItemName, j + 1, error == 0 ? (g_OutVideoType == defaultVideoType ? "Passed" : "Video Output Wrong") : error == TestSkip ? "Skipped" : error == TestCheck ? "Not Judged" : "Failed"));

                            // TestSkip maps to _Incomplete in the report trial. TestCheck, like
                            // any other nonzero code, maps to _Fail, even though the item's
                            // TestResult below records it as "Not Judged".
                            Itemresult = error == 0 ? (g_OutVideoType == defaultVideoType ? HTMLReportEngine14._Test_Result._Pass : HTMLReportEngine14._Test_Result._Fail) : error == TestSkip ? HTMLReportEngine14._Test_Result._Incomplete : HTMLReportEngine14._Test_Result._Fail;
                            report.AddTestTrial(InitTestItems[i].ID, Itemresult, TE_core.GetLogPath() + "\\" + logfile + "\\" + TE_core.GetLogFileName() , null);

                            // "Failed" sticks once set, while other outcomes are replaced by the
                            // latest iteration. For example, the sequence pass, fail, pass ends as
                            // "Failed", and skip then pass ends as "Passed".
                            InitTestItems[i].TestResult = (InitTestItems[i].TestResult == "Failed") ? InitTestItems[i].TestResult : (error == 0 ? (g_OutVideoType == defaultVideoType ? "Passed" : "Failed") : error == TestSkip ? "Skipped" : error == TestCheck ? "Not Judged" : "Failed");

                            // If the dialog closes with anything other than true, the whole run
                            // stops here. HPD is set to 0, the item's total is recorded and the
                            // core is released, but no table row is added and no report is saved.
                            // Otherwise the loop waits 5 seconds before the next iteration.
                            if (dlgresult != true) {
                                TE_core.SetHpd(0);
                                report.SetTotalResult(InitTestItems[i].ID, Itemresult);

                                TE_core.release();
                                g_otp = otp;

                                SetStatusText("All tests are finished");

                                SetStartButtonStatus(true);

                                return 0;
                            }

                            else Thread.Sleep(5*1000);

                        }

                        // One row per item after all its iterations, holding the accumulated
                        // TestResult rather than a per-iteration result.
                        DataRow row = dataTable.NewRow();

                        row["ID"] = InitTestItems[i].ID;
                        row["Item"] = InitTestItems[i].ItemName;
                        row["Description"] = InitTestItems[i].ItemDesc;
                        row["Result"] = InitTestItems[i].TestResult;
                        row["TestNum"] = 1;
                        dataTable.Rows.Add(row);

                        // "Skipped", "Not Judged" and "Incomplete" match none of these branches,
                        // so the total keeps the last iteration's Itemresult.
                        if (InitTestItems[i].TestResult == "Passed")  Itemresult = HTMLReportEngine14._Test_Result._Pass;
                        else if (InitTestItems[i].TestResult == "Failed")    Itemresult = HTMLReportEngine14._Test_Result._Fail;
                        else if (InitTestItems[i].TestResult == "Warning")  Itemresult = HTMLReportEngine14._Test_Result._Warning;

                        report.SetTotalResult(InitTestItems[i].ID, Itemresult);

                        SetStatusText(String.Format("{0} test is finished", InitTestItems[i].ItemName));
                    }
                    else
                    {
                        // Items with a handler that were not selected still get a row, with
                        // whatever TestResult they already hold.
                        DataRow row = dataTable.NewRow();

                        row["ID"] = InitTestItems[i].ID;
                        row["Item"] = InitTestItems[i].ItemName;
                        row["Description"] = InitTestItems[i].ItemDesc;
                        row["Result"] = InitTestItems[i].TestResult;
                        row["TestNum"] = 1;
                        dataTable.Rows.Add(row);
                    }
                }

                // Runs once after every item has been visited, leaving HPD at 0 and the core
                // released before the report is written.
                TE_core.SetHpd(0);
                TE_core.release();

                // The report goes into Report_<company>_<model> under the core's log path, beside
                // the log folder that CheckExistDirectory also checks.
                if (g_IsGenerateReport) report.SaveReport(TE_core, TE_core.GetLogPath() + "\\" + rptfile, "HDCP1x_Report.html");

                // If no handler step ran during this call, otp still holds the g_otp value it
                // started with, so g_otp is unchanged.
                g_otp = otp;

                SetStatusText("All tests are finished");
                SetStartButtonStatus(true);

                return 0;
            }
        }
    }
}
