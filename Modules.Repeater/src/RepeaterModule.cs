/*
 * Runs HDCP repeater compliance tests by driving two test-equipment cores at the same time: a
 * source core above the device under test and a sink core below it. The constructor reads a
 * permission mask from the registry. If bit 0x20000 is set, it fills two tables keyed by item
 * name: UpItemFunc holds the source-side step list and DownItemFunc holds the sink-side step list.
 * run_repeater_source and run_repeater_sink each walk InitTestItems and coordinate through shared
 * static fields. The sink publishes an iteration slot in sinktestitem, and the source waits for
 * it. The source reports through g_SourceError and g_SourceEnd, and the sink clears
 * g_SourceContinue to stop the source. The static setters wire in UI controls and run settings
 * before a run starts.
 */
using System;
using System.Linq;
using System.Threading;
using System.Reflection;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using Microsoft.Win32;
using Infrastructure;
using Infrastructure.Extensions;
using HTMLReportEngine;
using System.Windows.Controls;
using Database;
using System.Data;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Media;
using HDCP2xBasic;
using Modules.Repeater.Views;

namespace Modules.Repeater
{
    /// <summary>
    /// Repeater模块
    /// </summary>
    public partial class RepeaterModule : ModuleBase
    {
        #region 方法
        /// <summary>
        /// Loads the permission mask, then builds every test item's paired step lists. Both runners
        /// only look up items by name in these two dictionaries, so an item registered here is the
        /// only kind either side will execute.
        /// </summary>
        public RepeaterModule(IUnityContainer container, IRegionManager regionManager)
            : base(container, regionManager)
        {
            // Permissions comes from the "Permissions" value under HKCU\SOFTWARE\HDCP. When the
            // HDCP key is absent, the assignment is skipped and Permissions keeps whatever value
            // it already had.
            RegistryKey rootKey = Registry.CurrentUser;
            RegistryKey softwareKey = rootKey.OpenSubKey("SOFTWARE", RegistryKeyPermissionCheck.ReadWriteSubTree);
            RegistryKey hdcpKey = softwareKey.OpenSubKey("HDCP", true);
            if (hdcpKey != null)
                Permissions = Convert.ToUInt32(hdcpKey.GetValue("Permissions", ""));
            rootKey.Close();

            // Without bit 0x20000 the tables stay empty, so both runners skip every item.
            if ((Permissions & 0x20000u) == 0)
                return;

            //use different color to show different test item paragraph
            newExternalParagraph[0].Foreground = Brushes.Black;
            newExternalParagraph[0].Background = Brushes.LightGray;
            newExternalParagraph[1].Foreground = Brushes.Black;
            newExternalParagraph[1].Background = Brushes.LightSkyBlue;
            newExternalParagraph[2].Foreground = Brushes.Black;
            newExternalParagraph[2].Background = Brushes.LightSeaGreen;

            // Upstream: the source TE runs one regular authentication with the DUT (AKE_No_Stored_km),
            // as the receiver module's "source_normal_noStored"; DVP_Send_CS runs a whole one with the
            // repeater's ReceiverID_List checked against the sink TE (stored km where the TE paired).
            UpItemsFunc[] upNormal = new UpItemsFunc[] {
                    new UpItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_AKEINIT_RX, TimeOut = 10000 },
                    new UpItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.READ_AKEINIT_RX, TimeOut = 0 },
                    new UpItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKEINIT_TX, TimeOut = 0 },
                    new UpItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_AKESENDCERT_RX, TimeOut = 10000 },
                    new UpItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKESENDCERT_TX, TimeOut = 0 },
                    new UpItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_AKENOSTOREDKM_RX, TimeOut = 1000 },
                    new UpItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.READ_AKENOSTOREDKM_RX, TimeOut = 200 },
                    new UpItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKENOSTOREDKM_TX, TimeOut = 0 },
                    new UpItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_LC_INIT_RX, TimeOut = 20 },
                    new UpItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_LC_INIT_TX, TimeOut = 0 },
                    new UpItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_SKE_SEND_EKS_RX, TimeOut = 0 }
            };
            // Wraps one function index in a single-step "tx" list with zero timeout. Lone steps
            // can then be joined to other lists with Concat. For example, step(DVP_Send_CS) yields
            // a one-element array.
            Func<FuncList_Indx, UpItemsFunc[]> step = indx => new UpItemsFunc[] { new UpItemsFunc() { Dir = "tx", Func_Indx = indx, TimeOut = 0 } };
            // upStream is the single DVP_Send_CS step. Items built on it hand the whole upstream
            // authentication to that one source-core call.
            UpItemsFunc[] upStream = step(FuncList_Indx.DVP_Send_CS);
            // The downstream authentication fails: after the upstream AKE the source only turns
            // encryption on (no ReceiverID_List to wait for), and the sink side decides; upNoList
            // also fails the item when the DUT sends a ReceiverID_List upstream.
            UpItemsFunc[] upEnd = upNormal.Take(10).Concat(step(FuncList_Indx.SOURCE_WSINK_END)).ToArray();
            // upNoList has 12 steps. It starts with SET_CHECK_NOT_RCVLIST, then the first 10 steps
            // of upNormal (AKE_Init through FORWARD_LC_INIT_TX, leaving out WAIT_SKE_SEND_EKS_RX),
            // then SOURCE_WSINK_END. upEnd is the same without the first step, 11 in all.
            UpItemsFunc[] upNoList = step(FuncList_Indx.SET_CHECK_NOT_RCVLIST).Concat(upEnd).ToArray();
            // A one-step prefix that items 3C-01-2 and 3C-01-4 put before their own upstream list.
            UpItemsFunc[] parallel = step(FuncList_Indx.SET_SMNG_PARALLEL);

            // Each item first sets the side information that the source checks the DUT's RxInfo
            // against (OTP: RX_SIDE_INFO, "0" no check), then runs the downstream step that names
            // its test. OTP selects the sink TE's receiver certificate: "1" is the receiver not
            // connected before.
            Action<string, UpItemsFunc[], string, Repeater_DownFunc_Indx, string> item = (name, up, sideInfo, down, otp) =>
            {
                // Every down list has exactly two steps. The first is siderx_info_set, which
                // carries sideInfo as its OTP string. The second is the named test step, which
                // carries otp. The sink runner parses both strings as hexadecimal before each
                // call.
                DownItemFunc[name] = new DownItemsFunc[] {
                    new DownItemsFunc() { Dir = "rx", Func_Indx = Repeater_DownFunc_Indx.siderx_info_set, OTP = sideInfo },
                    new DownItemsFunc() { Dir = "rx", Func_Indx = down, OTP = otp } };
                // Several items share one array instance, such as upNormal or upStream. The source
                // runner only reads these arrays. Registering a name a second time would overwrite
                // both entries, because the dictionaries are written through their indexers.
                UpItemFunc[name] = up;
            };
            // 3A-01 and 3A-02 differ only in the final OTP string. "1" selects the sink TE
            // certificate for a receiver that was not connected before, as described above.
            item("3A-01", upNormal, "0", Repeater_DownFunc_Indx.RepDown_3A_01, "0");
            item("3A-02", upNormal, "0", Repeater_DownFunc_Indx.RepDown_3A_02, "1");
            item("3A-03", upEnd, "0", Repeater_DownFunc_Indx.RepDown_3A_03, "0");
            item("3A-04", upEnd, "0", Repeater_DownFunc_Indx.RepDown_3A_04, "0");
            item("3A-05T1", upEnd, "0", Repeater_DownFunc_Indx.RepDown_3A_05, "0");
            item("3A-05T2", upEnd, "0", Repeater_DownFunc_Indx.RepDown_3A_05T2, "0");
            item("3A-05T3", upEnd, "0", Repeater_DownFunc_Indx.RepDown_3A_05T3, "1");
            item("3A-06", upEnd, "0", Repeater_DownFunc_Indx.RepDown_3A_06, "1");
            item("3A-07T1", upEnd, "0", Repeater_DownFunc_Indx.RepDown_3A_07T1, "0");
            item("3A-07T2", upEnd, "0", Repeater_DownFunc_Indx.RepDown_3A_07T2, "0");
            // 3B-01 uses the full regular upstream AKE. Its downstream step is the "a" variant of
            // the 3B-01 function index.
            item("3B-01", upNormal, "0", Repeater_DownFunc_Indx.RepDown_3B_01a, "0");
            item("3B-02", upEnd, "0", Repeater_DownFunc_Indx.RepDown_3B_02, "0");
            item("3B-03", upEnd, "0", Repeater_DownFunc_Indx.RepDown_3B_03a, "0");
            item("3B-04", upEnd, "0", Repeater_DownFunc_Indx.RepDown_3B_04, "0");
            item("3B-05", upEnd, "0", Repeater_DownFunc_Indx.RepDown_3B_05, "0");
            // 3B-06, 3B-07: the DUT needs the upstream stream management to send its own.
            item("3B-06", upNormal, "0", Repeater_DownFunc_Indx.RepDown_3B_06, "0");
            // The T0 and T1 variants share the same upstream list and side information. Only the
            // downstream function index separates them.
            item("3B-07T0", upNormal, "0", Repeater_DownFunc_Indx.RepDown_3B_07T0, "0");
            item("3B-07T1", upNormal, "0", Repeater_DownFunc_Indx.RepDown_3B_07T1, "0");
            // 3C-01-1/-2 are not previously connected (AKE_No_Stored_km), -2 and -4 parallel.
            item("3C-01", upStream, "0", Repeater_DownFunc_Indx.RepDown_3C_I_01a, "0");
            // Unlike 3C-01 and 3C-01-3, this item runs the explicit step-by-step upstream AKE
            // instead of the single DVP_Send_CS call.
            item("3C-01-1", upNormal, "0", Repeater_DownFunc_Indx.RepDown_3C_I_01b, "0");
            item("3C-01-2", parallel.Concat(upNormal).ToArray(), "0", Repeater_DownFunc_Indx.RepDown_3C_I_01c, "0");
            item("3C-01-3", upStream, "0", Repeater_DownFunc_Indx.RepDown_3C_I_01d, "0");
            item("3C-01-4", parallel.Concat(upStream).ToArray(), "0", Repeater_DownFunc_Indx.RepDown_3C_I_01e, "0");
            // 3C-04 to 3C-07: the source TE starts a new authentication after AKE_Init, during the
            // locality check (the abandoned L' dropped), after SKE_Send_Eks and during link
            // synchronization.
            item("3C-04", upNormal.Take(3).Concat(upStream).ToArray(), "0", Repeater_DownFunc_Indx.RepDown_3C_I_04, "0");
            // The 3C-05 list has 10 steps. It takes upNormal's first 8 (through
            // FORWARD_AKENOSTOREDKM_TX), adds one "check" step with CHECK_DUMP_STATUS, and ends
            // with DVP_Send_CS, which starts the new authentication.
            item("3C-05", upNormal.Take(8).Concat(new UpItemsFunc[] { new UpItemsFunc() { Dir = "check", Func_Indx = FuncList_Indx.CHECK_DUMP_STATUS, TimeOut = 0 } }).Concat(upStream).ToArray(),
                "0", Repeater_DownFunc_Indx.RepDown_3C_I_05, "0");
            // Take(10) stops after FORWARD_LC_INIT_TX, so the new authentication begins right
            // after the locality-check forward. 3C-07 below keeps all 11 steps, for 12 in total.
            item("3C-06", upNormal.Take(10).Concat(upStream).ToArray(), "0", Repeater_DownFunc_Indx.RepDown_3C_I_06, "0");
            item("3C-07", upNormal.Concat(upStream).ToArray(), "0", Repeater_DownFunc_Indx.RepDown_3C_I_07, "0");
            // 3C-08 to 3C-10: the 3A irregular tests below the DUT.
            item("3C-08", upNoList, "0", Repeater_DownFunc_Indx.RepDown_3A_04, "0");
            // Reuses the 3A-05 downstream step. The upstream list is upNoList rather than upEnd,
            // so the source also checks that no ReceiverID_List arrives.
            item("3C-09-1", upNoList, "0", Repeater_DownFunc_Indx.RepDown_3A_05, "0");
            item("3C-09-2", upNoList, "0", Repeater_DownFunc_Indx.RepDown_3A_05T2, "0");
            item("3C-10-1", upNoList, "0", Repeater_DownFunc_Indx.RepDown_3A_07T1, "0");
            item("3C-10-2", upNoList, "0", Repeater_DownFunc_Indx.RepDown_3A_07T2, "0");
            // The 3C-11 to 3C-15 items all use the single DVP_Send_CS upstream step and differ
            // only in their downstream function.
            item("3C-11", upStream, "0", Repeater_DownFunc_Indx.RepDown_3C_II_01a, "0");
            item("3C-12", upStream, "0", Repeater_DownFunc_Indx.RepDown_3C_12, "0");
            item("3C-13", upStream, "0", Repeater_DownFunc_Indx.RepDown_3C_13, "0");
            item("3C-14", upStream, "0", Repeater_DownFunc_Indx.RepDown_3C_14, "0");
            item("3C-15", upStream, "0", Repeater_DownFunc_Indx.RepDown_3C_15, "0");
            item("3C-16", upNoList, "0", Repeater_DownFunc_Indx.RepDown_3C_16, "0");
            item("3C-17", upNoList, "0", Repeater_DownFunc_Indx.RepDown_3C_II_05, "0");
            // 3C-18 to 3C-21: the DUT's RxInfo must carry MAX_DEVS_EXCEEDED (6000) or
            // MAX_CASCADE_EXCEEDED (28000); 3C-22: RxInfo 0 (1000).
            item("3C-18", upStream, "6000", Repeater_DownFunc_Indx.RepDown_3C_II_06, "0");
            // The side-information strings are parsed as hex by the sink runner: "6000" becomes
            // 0x6000 and "28000" becomes 0x28000.
            item("3C-19", upStream, "28000", Repeater_DownFunc_Indx.RepDown_3C_II_07, "0");
            item("3C-20", upStream, "6000", Repeater_DownFunc_Indx.RepDown_3C_II_08, "0");
            item("3C-21", upStream, "28000", Repeater_DownFunc_Indx.RepDown_3C_II_09, "0");
            // 3C-22 puts NO_RXID_LIST_CHECK before DVP_Send_CS and uses side information "1000",
            // which parses as 0x1000. Its downstream step is sink_hdmi_disconnected rather than a
            // RepDown function.
            item("3C-22", step(FuncList_Indx.NO_RXID_LIST_CHECK).Concat(upStream).ToArray(), "1000", Repeater_DownFunc_Indx.sink_hdmi_disconnected, "0");
            item("3C-23", upStream, "0", Repeater_DownFunc_Indx.RepDown_3C_23, "0");
            item("3C-24", upStream, "0", Repeater_DownFunc_Indx.RepDown_3C_24, "0");
            // The 3C-25T0 downstream step is the "b" variant of the same 3C-II-01 function that
            // 3C-11 uses in its "a" form.
            item("3C-25T0", upStream, "0", Repeater_DownFunc_Indx.RepDown_3C_II_01b, "0");
            item("3C-25T1", upStream, "0", Repeater_DownFunc_Indx.RepDown_3C_25T1, "0");
            item("3C-25T2", upStream, "0", Repeater_DownFunc_Indx.RepDown_3C_25T2, "0");
            // UpItemsInter stays 0 for every item: one pass through its list.
        }

        /// <summary>
        /// Registers the navigation view only when permission bit 0x20000 is set, the same bit the
        /// constructor checks. Without it the module shows no UI and has empty tables.
        /// </summary>
        protected override void InitializeModule()
        {
            if ((Permissions & 0x20000u) != 0)
                RegionManager.RegisterViewWithRegion(RegionNames.NavigationRegion, typeof(NavigationView));
        }
        /// <summary>
        /// Registers HomeView for navigation, gated by the same 0x20000 permission bit as
        /// InitializeModule.
        /// </summary>
        protected override void RegisterViewsAndTypes()
        {
            if ((Permissions & 0x20000u) != 0)
                Container.RegisterNavigationType(typeof(HomeView));
        }
        #endregion

        #region 公开方法
        /// <summary>
        /// Returns the shared static array itself, not a copy. Changes a caller makes to IsSelected
        /// or TestResult are the ones both runners read.
        /// </summary>
        public static TestItems[] GetTestItems()
        {
            return InitTestItems;
        }
        /// <summary>
        /// Any value other than "sink", including null, returns the source core.
        /// </summary>
        public static hdcp2xTE_core Get_TECore(string dut)
        {
            if (dut == "sink") return SinkTE_core; else return SourceTE_core;
        }
        /// <summary>
        /// g_Repeat_Times is both the iteration count per item and the stride of the slot numbers.
        /// Iteration j of item i has slot i*g_Repeat_Times+j, so with 3 repeats, item 2's second
        /// iteration is slot 7.
        /// </summary>
        public static void Set_Repeat_Times(uint rep_times)
        {
            g_Repeat_Times = (int)rep_times;
        }
        public static void Set_TimerCount(int timercnt)
        {
            g_TimerCount = timercnt;
        }
        public static void SettingInfo(string settinginfo)
        {
            g_SettingInfo = settinginfo;
        }
        public static void SetIsGenerateReport(bool IsGenerateReport)
        {
            g_IsGenerateReport = IsGenerateReport;
        }
        /// <summary>
        /// Sets both initialization flags together. Each runner still sets its own flag to false
        /// before initializing its core.
        /// </summary>
        public static void SetTEInitialized(bool bTEInitialized)
        {
            g_SinkTEInitialized = bTEInitialized;
            g_SourceTEInitialized = bTEInitialized;
        }
        public static void SetStatusTextBlock(TextBlock txtblk)
        {
            g_StatusTextBlock = txtblk;
        }
        /// <summary>
        /// Does nothing until a text block has been registered. Off the UI thread it updates the
        /// text synchronously through Dispatcher.Invoke, so the caller blocks until the text is
        /// set.
        /// </summary>
        public static void SetStatusText(string txt)
        {
            // The else belongs to the inner if. A null text block falls through with no action.
            if (g_StatusTextBlock != null)
                if (Thread.CurrentThread != g_StatusTextBlock.Dispatcher.Thread)
                    g_StatusTextBlock.Dispatcher.Invoke(DispatcherPriority.DataBind, (Action)(() =>
                    {
                        g_StatusTextBlock.Text = txt;
                    }));
                else
                    g_StatusTextBlock.Text = txt;
        }
        /// <summary>
        /// The value is an index into InitTestItems, read by SetControlHandler. A negative value
        /// means no focused item.
        /// </summary>
        public static void SetFocusItem(int itemNum)
        {
            g_FocusItem = itemNum;
        }
        /// <summary>
        /// LogHandler becomes the sink runner's log box and LogExtHandler the source runner's. Both
        /// runners cast them to RichTextBox.
        /// </summary>
        public static void SetLogHandler(object LogHandler, object LogExtHandler)
        {
            Log_Win = LogHandler;
            Log_ExtWin = LogExtHandler;
        }
        /// <summary>
        /// The EDID flag reset goes through SinkTE_core, so the sink core must exist when this is
        /// called.
        /// </summary>
        public static void SetStartButtonHandler(object StartButton)
        {
            g_startbutton = StartButton;
            // Any reset bool are applied in this routine in source/sink TE compliance test
            SinkTE_core.reset_Edid_Initialized_Flag();
        }
        /// <summary>
        /// Does nothing when no button is registered. The handler is cast to Button, and the change
        /// is marshalled to that button's dispatcher thread when needed.
        /// </summary>
        public static void SetStartButtonStatus(bool bEnable)
        {
            if (g_startbutton == null) return;
            if (Thread.CurrentThread != (g_startbutton as Button).Dispatcher.Thread)
                (g_startbutton as Button).Dispatcher.Invoke(DispatcherPriority.DataBind, (Action)(()
                    => { (g_startbutton as Button).IsEnabled = bEnable; }));
            else
                (g_startbutton as Button).IsEnabled = bEnable;
        }
        /// <summary>
        /// A non-negative g_FocusItem must be a valid InitTestItems index. That item's name and
        /// description are appended; otherwise a fixed heading is written.
        /// </summary>
        public static void SetControlHandler(object rtfItem)
        {
            g_rtfItem = rtfItem;
            if (g_FocusItem >= 0)
                (g_rtfItem as RichTextBox).AppendText(string.Format("Item <{0}>: {1}\r\n",
                                                       InitTestItems[g_FocusItem].ItemName, InitTestItems[g_FocusItem].ItemDesc));
            else
                (g_rtfItem as RichTextBox).AppendText("Repeater Test");
        }
        public static object GetControlHandler()
        {
            return g_rtfItem;
        }
        public static uint GetPermissions()
        {
            return Permissions;
        }

        public static void SetVideoStatus(int VideoType)
        {
            g_OutVideoType = VideoType;
        }

        /// <summary>
        /// Returns true only when a Log_ or Report_ directory for this device already exists and
        /// the user answers No to overwriting. It returns false when neither exists, when
        /// SinkTE_core is null, or when the user answers Yes. It does not delete or create
        /// anything.
        /// </summary>
        public static bool CheckExistDirectory()
        {
            string reportpath = "";
            string logpath = "";
            string logname = "";
            string reportname = "";
            bool ExistLogPath = false;
            bool ExistReportPath = false;
            bool keepExisting;

            if (SinkTE_core != null)
            {
                // Each of the characters ? / \ | * < > : " becomes an underscore, because Windows
                // forbids them in directory names. For example, "A/B" and "C:1" give "A_B_C_1".
                string name = SinkTE_core.GetCompanyName() + "_" + SinkTE_core.GetProductModelNumber();
                name = name.Replace("?", "_");
                name = name.Replace("/", "_");
                name = name.Replace("\\", "_");
                name = name.Replace("|", "_");
                name = name.Replace("*", "_");
                name = name.Replace("<", "_");
                name = name.Replace(">", "_");
                name = name.Replace(":", "_");
                name = name.Replace("\"", "_");

                reportname = "Report_" + name;
                logname = "Log_" + name;
                // Both candidate folders sit directly under the sink core's log path:
                // GetLogPath()\Log_<name> and GetLogPath()\Report_<name>.
                logpath = SinkTE_core.GetLogPath() + @"\" + logname;
                ExistLogPath = System.IO.Directory.Exists(logpath);
                reportpath = SinkTE_core.GetLogPath() + @"\" + reportname;
                ExistReportPath = System.IO.Directory.Exists(reportpath);
            }

            if (!ExistLogPath && !ExistReportPath)
            {
                keepExisting = false;
            }
            else
            {
                // The prompt names the log folder when it exists and otherwise the report folder.
                if (Xceed.Wpf.Toolkit.MessageBox.Show("Overwrite the existing directory(" + (ExistLogPath ? logpath : reportpath) + ")?", "Warning",
                    MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    keepExisting = false;
                else
                    keepExisting = true;
            }
            return keepExisting;
        }
        #endregion

        #region TE Functions
        /// <summary>
        /// Source-side runner. Its wait loops expect the sink runner to run alongside it. It
        /// returns 1 on a core init failure or an unsupported dut, the core's error when init("")
        /// fails, 0 on an abort, and otherwise the result of the last iteration it ran.
        /// </summary>
        public static uint run_repeater_source(string dut, uint special_mode = 0)
        {
            uint error = 0;
            uint timeout = 0;

            // Resets the handshake state. sinktestitem = -1 holds the first slot wait until the
            // sink publishes slot 0 or higher.
            g_SourceEnd = false;
            // No sink slot is published yet in this run: the source waits for the sink's first one.
            sinktestitem = -1;
            // Log lines for this runner go to the external log box. It is only written to when
            // this method runs off that box's UI thread.
            RichTextBox rtb = (RichTextBox)Log_ExtWin;
            if (Thread.CurrentThread != rtb.Dispatcher.Thread)
                rtb.Dispatcher.Invoke(DispatcherPriority.DataBind, (Action)(() =>
                {
                    rtb.AppendText(">>" + MethodInfo.GetCurrentMethod().Name + "\r\n");
                    rtb.ScrollToEnd();
                }));

            if (SourceTE_core == null)
                SourceTE_core = new hdcp2xTE_core();

            string logpathhdcp2x = "", NewName = "";
            // SinkTE_core must already exist here. The source log folder name is built from the
            // sink core's company and model, so both sides write into the same Log_<name> folder.
            NewName = SinkTE_core.GetCompanyName() + "_" + SinkTE_core.GetProductModelNumber();

            NewName = NewName.Replace("?", "_");
            NewName = NewName.Replace("/", "_");
            NewName = NewName.Replace(@"\", "_");
            NewName = NewName.Replace("|", "_");
            NewName = NewName.Replace("*", "_");
            NewName = NewName.Replace("<", "_");
            NewName = NewName.Replace(">", "_");
            NewName = NewName.Replace(":", "_");
            NewName = NewName.Replace("\"", "_");
            logpathhdcp2x = "Log_" + NewName;

            error = 0;
            g_SourceTEInitialized = false;
            if (!g_SourceTEInitialized)
            {
                // Initialization sequence: open the init log, then polling_off, VideoMute(1) and
                // TE_configure(1), then reset with init(""). Any failure returns before
                // g_SourceTEInitialized is set, and the sink runner then stops waiting after 60 s.
                if (SourceTE_core.hdcp2xTE_init("source", Log_ExtWin, null, logpathhdcp2x, "RepeaterSourceInitLog.txt") != 0)
                {
                    return 1;
                }
                SourceTE_core.polling_off();
                SourceTE_core.VideoMute(1);
                SourceTE_core.TE_configure(1);
                error = SourceTE_core.init("");   //DVP needs to first reset the compliance test chip. TMDS doesn't need.
                if (error != 0) return error;

                // Setting this flag releases the sink runner's wait for source initialization.
                g_SourceTEInitialized = true;
            }
            else
            {
                if (SourceTE_core.hdcp2xTE_init("source", Log_ExtWin, null, logpathhdcp2x, "RepeaterSourceInitLog.txt") != 0)
                {
                    return 1;
                }
                SourceTE_core.VideoOn();
                SourceTE_core.print_log("Source TE has been initialized!!\r\n");
            }

            // The sink runner clears g_SourceContinue after its 15 s wait for g_SourceEnd, and at
            // the end of its run. Every check below then makes this runner return 0.
            g_SourceContinue = true;

            SourceTE_core.print_log(string.Format("{0}\r\n", System.Reflection.MethodBase.GetCurrentMethod().Name));

            timeout = 0;
            error = 0;
            // Two result values for the step loop. An error equal to 8 restarts the item's list
            // from its first step. An error with bit 0x20 set, on an item that does not expect
            // video ("O"), ends the pass as a success after DVP_Send_RM.
            uint succ = 0x20, err = 8;
            // Only "sink" or "repeater" is accepted here. The sink runner accepts "source" or
            // "repeater".
            if (dut != "sink" && dut != "repeater")
            {
                SourceTE_core.print_log(string.Format("You have to choose between \"source\" or \"repeater\"\r\n"));
                return 1;
            }

            int i = 0, j = 0, k = 0;
            int index = 0;
            // Items run in array order, so the slot numbers this side waits for rise
            // monotonically, matching the sink's order.
            for (i = 0; i < InitTestItems.Length; i++)
            {
                // As on the sink side, only items where IsSelected is explicitly true run. Only
                // items present in UpItemFunc are driven from the source side.
                if ((InitTestItems[i].IsSelected == true) && UpItemFunc.ContainsKey(InitTestItems[i].ItemName))
                {
                    if (Thread.CurrentThread != rtb.Dispatcher.Thread)
                    {
                        // Waits, polling every 1 ms, until the sink has published the first slot
                        // of this same item. With 2 repeats, item 4 waits for slot 8.
                        sourcetestitem = i * g_Repeat_Times;
                        while (sinktestitem < sourcetestitem)
                        {
                            if (!g_SourceContinue)
                                return 0;
                            Thread.Sleep(1);
                        }
                        if (!g_SourceContinue)
                            return 0;
                        rtb.Dispatcher.Invoke(DispatcherPriority.DataBind, (Action)(() =>
                        {
                            // The item is found from the slot by integer division. Slot 7 with 3
                            // repeats gives item 2.
                            rtb.AppendText(string.Format("Item <{0}>: {1}\r\n",
                                InitTestItems[sinktestitem / g_Repeat_Times].ItemName, InitTestItems[sinktestitem / g_Repeat_Times].ItemDesc));
                            rtb.ScrollToEnd();
                        }));
                    }

                    for (j = 0; j < g_Repeat_Times; j++)
                    {
                        // Spins without sleeping until the sink publishes this iteration's slot.
                        // The sink does that only after it has created its own log file for the
                        // iteration.
                        sourcetestitem = i * g_Repeat_Times + j;
                        while (sinktestitem < sourcetestitem)
                        {
                            if (!g_SourceContinue)
                                return 0;
                        }
                        if (!g_SourceContinue)
                            return 0;
                        // Counts iterations across all items, starting at 1, for the log header.
                        index++;
                        if (Thread.CurrentThread != rtb.Dispatcher.Thread)
                            rtb.Dispatcher.Invoke(DispatcherPriority.DataBind, (Action)(() =>
                            {
                                rtb.AppendText("Iteration " + index.ToString() + " Start\r\n");
                                rtb.ScrollToEnd();
                            }));
                        // One log file per item iteration, for example Source_3A-01_1.txt. The
                        // sink runner later reads its name through GetLogFileName for the report.
                        SourceTE_core.createlogfile("Source_" + InitTestItems[i].ItemName + "_" + (j + 1).ToString() + ".txt");


                        // Cleared before the iteration so the sink's 15 s wait covers this
                        // iteration only. It is set again after g_SourceError has been published.
                        g_SourceEnd = false;

                        SourceTE_core.print_result(string.Format("Test Time:{0} (BetaVersion_2.13))\r\n", DateTime.Now));
                        SourceTE_core.print_result(string.Format("\r\n================Test Item({0}) Iteration({1}) Source Side Begin===============\r\n",
                                    InitTestItems[i].ItemName, j + 1));

                        SourceTE_core.VideoOn();

                        timeout = 0;
                        error = 0;
                        // g_SourceError is reset here and written only at the end of the
                        // iteration, so the sink reads this iteration's value after g_SourceEnd
                        // turns true.
                        g_SourceError = 0;
                        SourceTE_core.SetLogRealTime(false);
                        SourceTE_core.re_init();
                        SourceTE_core.msg_trig_init(SourceTE_core.get_dev("source"));
                        // The ReceiverID_List check is turned on for every iteration. Steps such
                        // as SET_CHECK_NOT_RCVLIST or NO_RXID_LIST_CHECK in an item's list can
                        // change what the source checks.
                        SourceTE_core.set_checkReceiverId_List(true);

                        SourceTE_core.configure_run("", 0);

                        // inter sets the number of passes through the step list. With 0 or 1 there
                        // is one pass. With n greater than 1 it counts down and gives n-1 passes;
                        // for example, 3 runs two passes and judges the second.
                        int inter = UpItemsInter[i];
                        do
                        {
                            for (k = 0; k < UpItemFunc[InitTestItems[i].ItemName].Length; k++)
                            {
                                // Checked before every step, so a cleared g_SourceContinue stops
                                // even a list that keeps restarting on error 8.
                                if (!g_SourceContinue)
                                {
                                    SourceTE_core.SetLogRealTime(true);
                                    SourceTE_core.print_result("Source Timeout(15s) Abort!!\r\n Not Judge the result!!");
                                    SourceTE_core.release();
                                    return 0;
                                }
                                // Before DVP_Send_CS, the sink core's OTP value is copied into the
                                // source core, when the sink core exists.
                                if (UpItemFunc[InitTestItems[i].ItemName][k].Func_Indx == FuncList_Indx.DVP_Send_CS)
                                {
                                    if (SinkTE_core != null)
                                    {
                                        SourceTE_core.set_sink_otp(SinkTE_core.get_sink_otp());
                                    }
                                }
                                error = SourceTE_core.TE_CallSourceFunc((uint)UpItemFunc[InitTestItems[i].ItemName][k].Func_Indx,
                                    UpItemFunc[InitTestItems[i].ItemName][k].Dir,
                                    SourceTE_core.get_dev("source"), UpItemFunc[InitTestItems[i].ItemName][k].TimeOut);
                                // Error 8 sets k to -1, so the loop's increment restarts at step
                                // 0. Any other nonzero error leaves k on the failing step.
                                if (error != 0)
                                {
                                    if (error == err)
                                        k = -1;
                                    else
                                        break;
                                }
                            }
                            // This is evaluated only when error is nonzero. The for loop then
                            // broke early and k still indexes the failing step, so the array
                            // access stays in range. A failure at DVP_Send_RM ends the pass as a
                            // success.
                            if (error != 0 && UpItemFunc[InitTestItems[i].ItemName][k].Func_Indx == FuncList_Indx.DVP_Send_RM)
                            {
                                timeout = 0;
                                break;
                            }
                            if (inter > 1)
                                inter -= 1;
                            if (inter == 1 || inter == 0)
                            {
                                // For example, an error of 0x20 on an item whose IsOutVideo is not
                                // "O" sends DVP_Send_RM and leaves timeout at 0.
                                if ((error & succ) != 0 && InitTestItems[i].IsOutVideo != "O")
                                {
                                    SourceTE_core.TE_CallSourceFunc((uint)FuncList_Indx.DVP_Send_RM, "", SourceTE_core.get_dev("source"), 0);
                                    timeout = 0;
                                    break;
                                }
                                timeout = error;
                                // After a full run of the list, k equals the list length, so the
                                // pass ends here. A break on error instead leaves timeout nonzero,
                                // and the while condition ends the loop.
                                if (k >= UpItemFunc[InitTestItems[i].ItemName].Length - 1)
                                    break;
                            }
                        } while (!(inter == 1 || timeout != 0));

                        // An earlier failure keeps its own code and the dump result is discarded.
                        // Otherwise the dump's return value becomes the iteration result.
                        if (timeout != 0)
                        {
                            SourceTE_core.msg_trig_dump(SourceTE_core.get_dev("source"), 0x10);
                        }
                        else
                        {
                            timeout = SourceTE_core.msg_trig_dump(SourceTE_core.get_dev("source"), 0x10);
                        }
                        // Published before g_SourceEnd, because the sink reads g_SourceError as
                        // soon as its wait on g_SourceEnd ends.
                        g_SourceError = timeout;
                        SourceTE_core.SetLogRealTime(true);
                        SourceTE_core.print_result(string.Format("\r\nTest Item({0}) Iteration({1}) Test End\r\n",
                                InitTestItems[i].ItemName, j + 1));

                        g_SourceEnd = true;
                    }
                }
            }
            return timeout;
        }

        /// <summary>
        /// Sink-side runner and judge. It sets up the HTML report, initializes the sink core, then
        /// runs each selected item's down list. For every iteration it combines its own result, the
        /// source's g_SourceError and the operator's video check. It returns 1 on init failure or
        /// an unsupported dut, the core's error if init("") fails, and otherwise 0.
        /// </summary>
        public static uint run_repeater_sink(string dut, uint special_mode = 0)
        {

            Field field = null;
            DataRow dataRow = null;

            // A local mask that hides the static Permissions field within this method. It is read
            // again from the registry and only chooses the report title.
            uint Permissions = 0;
            RegistryKey retkey = Registry.CurrentUser;
            RegistryKey sotfware = retkey.OpenSubKey("SOFTWARE", RegistryKeyPermissionCheck.ReadWriteSubTree);
            RegistryKey hdcp = sotfware.OpenSubKey("HDCP", true);
            if (hdcp != null)
                Permissions = Convert.ToUInt32(hdcp.GetValue("Permissions", ""));
            retkey.Close();

            // The data set, table and report are created on the first run and then reused. Each
            // later run clears the table rows, and the report fields are added only once.
            if (dataSet == null)
                dataSet = new DataSet();

            if (dataTable == null)
            {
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
                dataTable.Rows.Clear();
            }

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

            // Bit 8 of the mask selects the HDCP 2.3 report title; otherwise the title is HDCP
            // 2.2.
            if ((Permissions & 8u) != 0)
                report.ReportTitle = "HDCP2.3 Report(BetaVersion_2.13)";
            else
                report.ReportTitle = "HDCP2.2 Report(BetaVersion_2.13)";
            report.ReportFont = "Arial";

            // Add Chart set
            report.IncludeChart = true;
            report.ChartTitle = "Test Result Statistic";
            // The chart groups rows by their Result text and sums TestNum. Each item adds one row
            // with TestNum 1, so the chart counts items per result.
            report.ChartChangeOnField = "Result"; // Set the field to change on when generating the chart.
            report.ChartValueField = "TestNum";
            report.ChartLabelHeader = "Status";
            report.ReportSource = dataSet;

            // This runner logs to Log_Win, and only when it runs off that box's UI thread.
            RichTextBox rtb = (RichTextBox)Log_Win;
            if (Thread.CurrentThread != rtb.Dispatcher.Thread)
                rtb.Dispatcher.Invoke(DispatcherPriority.DataBind, (Action)(() =>
                {
                    rtb.AppendText(">>" + MethodInfo.GetCurrentMethod().Name + "\r\n");
                    rtb.ScrollToEnd();
                }));

            // The source runner also reads SinkTE_core when it builds its log folder name.
            if (SinkTE_core == null)
                SinkTE_core = new hdcp2xTE_core();

            string reportpath = "", logpathhdcp2x = "", NewName = "";
            NewName = SinkTE_core.GetCompanyName() + "_" + SinkTE_core.GetProductModelNumber();
            NewName = NewName.Replace("?", "_");
            NewName = NewName.Replace("/", "_");
            NewName = NewName.Replace(@"\", "_");
            NewName = NewName.Replace("|", "_");
            NewName = NewName.Replace("*", "_");
            NewName = NewName.Replace("<", "_");
            NewName = NewName.Replace(">", "_");
            NewName = NewName.Replace(":", "_");
            NewName = NewName.Replace("\"", "_");
            reportpath = "Report_" + NewName;
            logpathhdcp2x = "Log_" + NewName;

            uint error = 0;
            uint timeout = 0;
            // The sink core is always initialized afresh here: TE_configure(1), then the init("")
            // reset.
            g_SinkTEInitialized = false;
            if (!g_SinkTEInitialized)
            {
                if (SinkTE_core.hdcp2xTE_init("sink", Log_Win, null, logpathhdcp2x, "RepeaterSinkInitLog.txt") != 0)
                    return 1;
                SinkTE_core.TE_configure(1);
                error = SinkTE_core.init("");   //DVP needs to first reset the compliance test chip. TMDS doesn't need.
                if (error != 0) return error;

                g_SinkTEInitialized = true;
            }
            else
            {
                if (SinkTE_core.hdcp2xTE_init("sink", Log_Win, null, logpathhdcp2x, "RepeaterSinkInitLog.txt") != 0)
                    return 1;
                SinkTE_core.print_log("Sink TE has been initialized!!\r\n");
            }

            //先让Source 开始初始化然后，Sink再创建Log文件
            timeout = 0;
            // Waits up to 2000 × 30 ms, about 60 s, for the source runner to finish its core
            // setup. If the wait runs out, it returns 0 without running any item.
            while (!g_SourceTEInitialized && timeout < 2000)
            {
                timeout++;
                Thread.Sleep(30);
            }
            if (timeout >= 2000)
            {
                SinkTE_core.print_log("Wait Source TE Initialized Failed!!\r\n");
                return 0;
            }

            // Gives the sink core the difference between the source core's and the sink core's
            // timer offsets. SourceTE_core is non-null here, because its flag is set only after it
            // was created.
            SinkTE_core.Set_GapTime(SourceTE_core.Get_TimerDiff() - SinkTE_core.Get_TimerDiff());


            SinkTE_core.print_log(string.Format("{0}\r\n", System.Reflection.MethodBase.GetCurrentMethod().Name));

            timeout = 0;
            // The OTP value starts from what the previous run left in g_otp and is stored back
            // there at the end.
            uint otp_value = g_otp;
            if (dut != "source" && dut != "repeater")
            {
                SinkTE_core.print_log(string.Format("You have to choose between \"sink\" or \"repeater\"\r\n"));
                return 1;
            }

            // Before testing starts, every selected item has its view result cleared and its
            // TestResult set to "Incomplete".
            for (int i = 0; i < InitTestItems.Length; i++)
            {
                if (InitTestItems[i].IsSelected == true)
                {
                    Views.NavigationView.SetResult(i, null);
                    InitTestItems[i].TestResult = "Incomplete";
                }
            }


            SetStartButtonStatus(false);

            int index = 0, count = 0;
            _Test_Result res = _Test_Result.UnKnow;
            for (int i = 0; i < InitTestItems.Length; i++)
            {
                // These two names get only their header line here. The constructor adds no step
                // list for them.
                if ((InitTestItems[i].ItemName == "3C-02" || InitTestItems[i].ItemName == "3C-03") && InitTestItems[i].IsSelected == true)
                {
                    if (Thread.CurrentThread != rtb.Dispatcher.Thread)
                        rtb.Dispatcher.Invoke(DispatcherPriority.DataBind, (Action)(() =>
                        {
                            rtb.AppendText(string.Format("Item <{0}>: {1}\r\n",
                                InitTestItems[i].ItemName, InitTestItems[i].ItemDesc));
                            rtb.ScrollToEnd();
                        }));
                }
                // Items without a down list get no row in the report table. Unselected items that
                // have one get a row with their current TestResult.
                if (DownItemFunc.ContainsKey(InitTestItems[i].ItemName))
                {
                    if (InitTestItems[i].IsSelected == true)
                    {
                        // The item is added to the report once, before its iterations. Each
                        // iteration then adds a trial, and the total result is set after the loop.
                        report.AddTestItem(InitTestItems[i].ID, InitTestItems[i].ItemName, InitTestItems[i].ItemDesc, 20);
                        SetStatusText(InitTestItems[i].ItemName + " test is running");
                        if (Thread.CurrentThread != rtb.Dispatcher.Thread)
                            rtb.Dispatcher.Invoke(DispatcherPriority.DataBind, (Action)(() =>
                            {
                                rtb.AppendText(string.Format("Item <{0}>: {1}\r\n",
                                    InitTestItems[i].ItemName, InitTestItems[i].ItemDesc));
                                rtb.ScrollToEnd();
                            }));

                        for (int j = 0; j < g_Repeat_Times; j++)
                        {
                            index++;
                            if (Thread.CurrentThread != rtb.Dispatcher.Thread)
                                rtb.Dispatcher.Invoke(DispatcherPriority.DataBind, (Action)(() =>
                                {
                                    rtb.AppendText("Iteration " + index.ToString() + " start!!\r\n");
                                    rtb.ScrollToEnd();
                                }));

                            res = _Test_Result.UnKnow;
                            SinkTE_core.createlogfile("Sink_" + InitTestItems[i].ItemName + "_" + (j + 1).ToString() + ".txt");
                            // Publishing this slot releases the source runner's wait for the same
                            // iteration. It is set only after the sink log file has been created.
                            sinktestitem = i * g_Repeat_Times + j;
                            SinkTE_core.print_result(string.Format("Test Time:{0} (BetaVersion_2.13))\r\n", DateTime.Now));
                            SinkTE_core.print_result(string.Format("{0}" + "\r\n================Test Item({1}) Iteration({2}) Sink Side Begin===============\r\n",
                                g_SettingInfo, InitTestItems[i].ItemName, j + 1));

                            timeout = 0;
                            // HPD is driven to 0 before the core is re-initialized for the
                            // iteration.
                            SinkTE_core.SetHpd(0);
                            SinkTE_core.SetLogRealTime(false);
                            SinkTE_core.re_init();
                            SinkTE_core.msg_trig_init(SinkTE_core.get_dev("sink"));
                            // Each step's OTP string is parsed as hex: "28000" becomes 0x28000 and
                            // "0" becomes 0. The loop stops at the first step that returns
                            // nonzero.
                            for (int index1 = 0; index1 < DownItemFunc[InitTestItems[i].ItemName].Length; index1++)
                            {
                                otp_value = Convert.ToUInt32(DownItemFunc[InitTestItems[i].ItemName][index1].OTP, 16);
                                timeout = SinkTE_core.TE_CallRepeaterSinkFunc((uint)DownItemFunc[InitTestItems[i].ItemName][index1].Func_Indx,
                                    "", otp_value, 1);
                                if (timeout != 0)
                                {
                                    break;
                                }
                            }
                            // Any failing step is followed by a reset of the side-information
                            // handshake using the last OTP value, before the dump.
                            if (timeout != 0)
                            {
                                SinkTE_core.TE_CallRepeaterSinkFunc((uint)Repeater_DownFunc_Indx.reset_side_rx_cr, "", otp_value, 1);
                            }

                            // As on the source side, an earlier failure keeps its code and
                            // otherwise the dump's return value becomes the result.
                            if (timeout != 0) SinkTE_core.msg_trig_dump(SinkTE_core.get_dev("sink"), 0x10);
                            else timeout = SinkTE_core.msg_trig_dump(SinkTE_core.get_dev("sink"), 0x10);

                            SinkTE_core.SetLogRealTime(true);
                            SinkTE_core.print_result("\r\n");

                            count = 0;
                            // Waits up to 150 × 100 ms, or 15 s, for the source to finish this
                            // iteration. On timeout it clears g_SourceContinue, so the source
                            // returns at its next check. It then logs a warning on both sides,
                            // releases the sink core and returns 0 without judging the item.
                            while (!g_SourceEnd)
                            {
                                Thread.Sleep(100);
                                count++;
                                if (count >= 150)
                                {
                                    g_SourceContinue = false;
                                    if (SourceTE_core != null)
                                    {
                                        SourceTE_core.SetLogRealTime(true);
                                        SourceTE_core.print_result("Restart GUI to test again\r\n");
                                    }
                                    SinkTE_core.print_result("Source side not finished in 15s!!\r\n");
                                    SinkTE_core.print_result("Sink side return back, Not Judge!!\r\nPlease check the source side output!!\r\n");
                                    SinkTE_core.print_result("Restart GUI to test again\r\n");
                                    count = 0;
                                    SinkTE_core.release();
                                    SetStatusText("All tests are finished");
                                    MessageBox.Show("Checking source log file, Kill and Restart GUI to test again ", "Warning", MessageBoxButton.OK);
                                    return 0;
                                }
                            }

                            if (timeout != 0 || g_SourceError != 0)
                            {
                                // The view is updated first from the protocol results alone. The
                                // check after the video prompt sets it again.
                                Views.NavigationView.SetResult(i, false);
                            }
                            else
                            {
                                if (InitTestItems[i].IsOutVideo != "O")
                                    Views.NavigationView.SetResult(i, true);

                            }

                            // Items marked "O" expect good video with HDCP; all others expect no
                            // video. The operator's answer must match this expectation.
                            int defaultVideoType = InitTestItems[i].IsOutVideo == "O" ? (int)_OutVideoTypeEnum.E_GoodVideoWithHDCP : (int)_OutVideoTypeEnum.E_NoVideo;

                            bool? dlgresult = null;
                            dlgresult = true;
                            // The operator's video check reaches g_OutVideoType through SetVideoStatus.
                            rtb.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => DetectVideoCheckResult(InitTestItems[i], (int)timeout)));
                            if (Thread.CurrentThread != rtb.Dispatcher.Thread)
                                rtb.Dispatcher.Invoke(DispatcherPriority.DataBind, (Action)(() =>
                                {
                                    rtb.AppendText("Iteration " + index.ToString() + " End!!\r\n");
                                    rtb.ScrollToEnd();
                                }));

                            // An iteration passes only if the sink steps returned 0, the source
                            // reported 0, and the operator's video type equals the expected one.
                            // For example, a clean protocol run that shows video on an item not
                            // marked "O" fails.
                            if (timeout != 0 || g_SourceError != 0 || g_OutVideoType != defaultVideoType)
                            {
                                Views.NavigationView.SetResult(i, false);
                            }
                            else
                            {
                                Views.NavigationView.SetResult(i, true);
                            }

                            SinkTE_core.SetLogRealTime(true);
                            if (SourceTE_core != null)
                            {
                                // After each iteration the source core's polling is turned off and
                                // its video is unmuted (VideoMute(0)).
                                SourceTE_core.polling_off();
                                SourceTE_core.VideoMute(0);
                            }

                            SinkTE_core.print_result(string.Format("\r\n================Test Item({0}) Iteration({1}) {2}===============\r\n",
                                InitTestItems[i].ItemName, j + 1, (timeout == 0 && g_SourceError == 0) ? (g_OutVideoType == defaultVideoType ? "Passed" : "Video Output Wrong") : "Failed"));
                            if (SourceTE_core != null)
                                SourceTE_core.print_result(string.Format("\r\n================Test Item({0}) Iteration({1}) {2}===============\r\n",
                                InitTestItems[i].ItemName, j + 1, (timeout == 0 && g_SourceError == 0) ? (g_OutVideoType == defaultVideoType ? "Passed" : "Video Output Wrong") : "Failed"));
                            res = (timeout == 0 && g_SourceError == 0) ? (g_OutVideoType == defaultVideoType ? _Test_Result.Pass : _Test_Result.Fail) : _Test_Result.Fail;
                            // A trial is recorded only when a source core exists. Both log paths
                            // are built as GetLogPath()\Log_<name>\<current log file>.
                            if (SourceTE_core != null)
                                report.AddTestTrial(InitTestItems[i].ID, res,
                                    SinkTE_core.GetLogPath() + @"\" + logpathhdcp2x + @"\" + SinkTE_core.GetLogFileName(),
                                    SourceTE_core.GetLogPath() + @"\" + logpathhdcp2x + @"\" + SourceTE_core.GetLogFileName());

                            // "Failed" sticks across iterations; otherwise the latest iteration
                            // decides. For example, with 3 repeats, a failure in iteration 2
                            // followed by a pass in iteration 3 still leaves "Failed".
                            InitTestItems[i].TestResult = InitTestItems[i].TestResult == "Failed" ? InitTestItems[i].TestResult :
                                                        (timeout == 0 && g_SourceError == 0) ? (g_OutVideoType == defaultVideoType ? "Passed" : "Failed") : "Failed";

                            // This branch stops the whole run after the current iteration. It
                            // records the item's total result, stops the source, releases the sink
                            // core and re-enables the start button.
                            if (dlgresult == false)
                            {
                                report.SetTotalResult(InitTestItems[i].ID, res);
                                g_SourceContinue = false;
                                SinkTE_core.release();
                                SetStatusText("All tests are finished");
                                SetStartButtonStatus(true);
                                return 0;
                            }

                            // Re-armed after each iteration so the source keeps going into the
                            // next slot.
                            g_SourceContinue = true;
                        }

                        dataRow = dataTable.NewRow();
                        dataRow["ID"] = InitTestItems[i].ID;
                        dataRow["Item"] = InitTestItems[i].ItemName;
                        dataRow["Description"] = InitTestItems[i].ItemDesc;
                        dataRow["Result"] = InitTestItems[i].TestResult;
                        dataRow["TestNum"] = 1;
                        dataTable.Rows.Add(dataRow);

                        // The total result follows the final TestResult text. Any other text
                        // leaves res at the last iteration's value.
                        if (InitTestItems[i].TestResult == "Passed")
                            res = _Test_Result.Pass;
                        else if (InitTestItems[i].TestResult == "Failed")
                            res = _Test_Result.Fail;
                        else if (InitTestItems[i].TestResult == "Warning")
                            res = _Test_Result.Warning;
                        report.SetTotalResult(InitTestItems[i].ID, res);
                        SetStatusText(InitTestItems[i].ItemName + " test is finished");
                    }
                    else
                    {
                        dataRow = dataTable.NewRow();
                        dataRow["ID"] = InitTestItems[i].ID;
                        dataRow["Item"] = InitTestItems[i].ItemName;
                        dataRow["Description"] = InitTestItems[i].ItemDesc;
                        dataRow["Result"] = InitTestItems[i].TestResult;
                        dataRow["TestNum"] = 1;
                        dataTable.Rows.Add(dataRow);
                    }
                }
            }
            if (SourceTE_core != null)
            {
                // Clearing g_SourceContinue makes the source runner return at its next check. The
                // source core is then released from here.
                g_SourceContinue = false;
                SourceTE_core.release();
            }

            SinkTE_core.release();

            // The report is saved to GetLogPath()\Report_<name>\HDCP2x_Report.html, the folder
            // that CheckExistDirectory checks for.
            if (g_IsGenerateReport) report.SaveReport(SinkTE_core, SinkTE_core.GetLogPath() + @"\" + reportpath, "HDCP2x_Report.html");

            // The OTP of the last down step executed becomes the next run's starting value.
            g_otp = otp_value;
            SetStatusText("All tests are finished");
            SetStartButtonStatus(true);
            return 0;
        }
        #endregion
    }
}
