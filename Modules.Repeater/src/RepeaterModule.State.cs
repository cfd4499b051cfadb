/*
 * Holds the shared static state of the repeater test module and the UI helpers that act on it.
 * InitTestItems is the master list of test cases. The lookup tables, the per-item byte array, the
 * source and sink engine cores and the volatile status flags are all static, so every caller
 * shares one copy. The helpers marshal work onto a control's Dispatcher: status text and the start
 * button are updated asynchronously, while the rich-text helpers wait until the UI thread has put
 * in one of three shared paragraphs. NoSupport and DetectVideoCheckResult open modal countdown
 * dialogs whose length comes from g_TimerCount.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using Microsoft.Practices.Prism.Regions;
using System.Data;
using System.Data.SqlClient;
using Modules.Repeater.Views;
using System.Threading;
using System.Media;
using System.Windows.Ink;
using Infrastructure;
using System.Security.Cryptography;
using HDCP2xBasic;
using Database;
using ResultChkDialog = Modules.Transmitter.Views.ResultChkDialog;


namespace Modules.Repeater
{    
    public partial class RepeaterModule : ModuleBase
    {
        /// <summary>
        /// Master list of 61 test cases, indexed 0 to 60 as the inline markers show. In this table,
        /// 0x1xx IDs are group headings (3A, 3B and two 3C groups) with an empty ItemDesc, and
        /// 0x2xx IDs are test items. 0x3xx IDs are sub-tests listed right after their parent, such
        /// as 3A-05T1 to 3A-05T3 after 3A-05. IsOutVideo "O" marks cases that expect video on the
        /// output. Every row starts unselected and "Incomplete". Being static, any edit to a row is
        /// seen by every user of the class.
        /// </summary>
        public static TestItems[] InitTestItems =                  
            {
                new TestItems {/*0*/  IsSelected = false,   ID = 0x101,  ItemName = "3A Downstream With Receiver",               ItemDesc = "",  IsOutVideo = "X", TestResult = "Incomplete"},
                new TestItems {/*1*/  IsSelected = false,   ID = 0x201,  ItemName = "3A-01",   ItemDesc = "Regular Procedure - With previously connected Receiver (With stored km)",  IsOutVideo = "O", TestResult = "Incomplete"},
                new TestItems {/*2*/  IsSelected = false,   ID = 0x202,  ItemName = "3A-02",   ItemDesc = "Regular Procedure - With newly connected Receiver (Without stored km)",    IsOutVideo = "X", TestResult = "Incomplete"},
                new TestItems {/*3*/  IsSelected = false,   ID = 0x203,  ItemName = "3A-03",   ItemDesc = "Irregular Procedure - Rx certificate not received",  IsOutVideo = "X", TestResult = "Incomplete"},
                new TestItems {/*4*/  IsSelected = false,   ID = 0x204,  ItemName = "3A-04",   ItemDesc = "Irregular Procedure - Verify Receiver Certificate",  IsOutVideo = "X", TestResult = "Incomplete"},
                new TestItems {/*5*/  IsSelected = false,   ID = 0x205,  ItemName = "3A-05",   ItemDesc = "",  IsOutVideo = "X", TestResult = "Incomplete"},
                new TestItems {/*6*/  IsSelected = false,   ID = 0x301,  ItemName = "3A-05T1", ItemDesc = "Irregular Procedure - Invalid H'"  ,        IsOutVideo = "X", TestResult = "Incomplete"},
                new TestItems {/*7*/  IsSelected = false,   ID = 0x302,  ItemName = "3A-05T2", ItemDesc = "Irregular Procedure - AKE_Send_H_prime timeout Not sending H' with Paired Receiver ID"  ,        IsOutVideo = "X", TestResult = "Incomplete"},
                new TestItems {/*8*/  IsSelected = false,   ID = 0x304,  ItemName = "3A-05T3", ItemDesc = "Irregular Procedure - AKE_Send_H_prime timeout Not sending H' with Unpaired Receiver ID"  ,        IsOutVideo = "X", TestResult = "Incomplete"},

                new TestItems {/*9*/  IsSelected = false,   ID = 0x206,  ItemName = "3A-06",   ItemDesc = "Irregular Procedure - Pairing Failure",  IsOutVideo = "X", TestResult = "Incomplete"},
                new TestItems {/*10*/ IsSelected = false,   ID = 0x207,  ItemName = "3A-07",   ItemDesc = "",  IsOutVideo = "X", TestResult = "Incomplete"},
                new TestItems {/*11*/ IsSelected = false,   ID = 0x306,  ItemName = "3A-07T1", ItemDesc = "Irregular Procedure - Locality Failure Invalid L'"  ,        IsOutVideo = "X", TestResult = "Incomplete"},
                new TestItems {/*12*/ IsSelected = false,   ID = 0x307,  ItemName = "3A-07T2", ItemDesc = "Irregular Procedure - Locality Failure time out Not sending L'" ,        IsOutVideo = "X", TestResult = "Incomplete"},
                                                                                                                                                                                        
                new TestItems {/*13*/ IsSelected = false,   ID = 0x102,  ItemName = "3B Downstream With Repeater",   ItemDesc = "",                                                 IsOutVideo = "X", TestResult = "Incomplete"},
                new TestItems {/*14*/ IsSelected = false,   ID = 0x208,  ItemName = "3B-01",         ItemDesc = "Regular Procedure - With Repeater",                                  IsOutVideo = "O", TestResult = "Incomplete"},
                new TestItems {/*15*/ IsSelected = false,   ID = 0x209,  ItemName = "3B-02",        ItemDesc = "Irregular Procedure - Timeout of Receiver ID list Not sending Receiver ID list",  IsOutVideo = "X", TestResult = "Incomplete"},
                new TestItems {/*16*/ IsSelected = false,   ID = 0x20A,  ItemName = "3B-03",       ItemDesc = "Irregular Procedure - Verify V'",                                  IsOutVideo = "X", TestResult = "Incomplete"},
                new TestItems {/*17*/ IsSelected = false,   ID = 0x20B,  ItemName = "3B-04",        ItemDesc = "Irregular Procedure - MAX_DEVS_EXCEEDED",                            IsOutVideo = "X", TestResult = "Incomplete"},
                new TestItems {/*18*/ IsSelected = false,   ID = 0x20C,  ItemName = "3B-05",        ItemDesc = "Irregular Procedure - MAX_CASCADE_EXCEEDED",                        IsOutVideo = "X", TestResult = "Incomplete"},
                new TestItems {/*19*/ IsSelected = false,   ID = 0x20D,  ItemName = "3B-06",        ItemDesc = "Irregular Procedure - Rollover of seq_num_V",                        IsOutVideo = "X", TestResult = "Incomplete"},
                new TestItems {/*20*/ IsSelected = false,   ID = 0x20E,  ItemName = "3B-07",        ItemDesc = "",  IsOutVideo = "X", TestResult = "Incomplete"},
                new TestItems {/*21*/ IsSelected = false,   ID = 0x30B,  ItemName = "3B-07T0", ItemDesc = "Irregular Procedure - Failure of Content Stream Management Sending Invalid M'",  IsOutVideo = "X", TestResult = "Incomplete"},
                new TestItems {/*22*/ IsSelected = false,   ID = 0x30C,  ItemName = "3B-07T1", ItemDesc = "Irregular Procedure - Failure of Content Stream Management Not sending M'" ,        IsOutVideo = "X", TestResult = "Incomplete"},

                new TestItems {/*23*/ IsSelected = false,   ID = 0x103,  ItemName = "3C Upstream With Transmitter Receiver",   ItemDesc = "",        IsOutVideo = "X", TestResult = "Incomplete"},
                new TestItems {/*24*/ IsSelected = false,   ID = 0x211,  ItemName = "3C-01",    ItemDesc = "Regular Procedure - Transmitter - DUT -Receiver ",  IsOutVideo = "O", TestResult = "Incomplete"},
                new TestItems {/*25*/ IsSelected = false,   ID = 0x30E,  ItemName = "3C-01-1", ItemDesc = "Regular Procedure - Not previously connected - serial stream management",  IsOutVideo = "O", TestResult = "Incomplete"},
                new TestItems {/*26*/ IsSelected = false,   ID = 0x30F,  ItemName = "3C-01-2", ItemDesc = "Regular Procedure - Not previously connected - parallel stream management"  ,        IsOutVideo = "O", TestResult = "Incomplete"},
                new TestItems {/*27*/ IsSelected = false,   ID = 0x310,  ItemName = "3C-01-3", ItemDesc = "Regular Procedure - Previously connected - serial stream management"  ,        IsOutVideo = "O", TestResult = "Incomplete"},
                new TestItems {/*28*/ IsSelected = false,   ID = 0x311,  ItemName = "3C-01-4", ItemDesc = "Regular Procedure - Previously connected - parallel stream management"  ,        IsOutVideo = "O", TestResult = "Incomplete"},
                new TestItems {/*29*/ IsSelected = false,   ID = 0x212,  ItemName = "3C-02",    ItemDesc = "",  IsOutVideo = "O", TestResult = "Incomplete"},
                new TestItems {/*30*/ IsSelected = false,   ID = 0x213,  ItemName = "3C-03",    ItemDesc = "",  IsOutVideo = "O", TestResult = "Incomplete"},
                new TestItems {/*31*/ IsSelected = false,   ID = 0x214,  ItemName = "3C-04",    ItemDesc = "Irregular Procedure - New Authentication after AKE_Init",  IsOutVideo = "X", TestResult = "Incomplete"},
                new TestItems {/*32*/ IsSelected = false,   ID = 0x215,  ItemName = "3C-05",    ItemDesc = "Irregular Procedure - New Authentication during Locality Check",  IsOutVideo = "X", TestResult = "Incomplete"},
                new TestItems {/*33*/ IsSelected = false,   ID = 0x216,  ItemName = "3C-06",    ItemDesc = "Irregular Procedure - New Authentication after SKE_Send_Eks",  IsOutVideo = "X", TestResult = "Incomplete"},
                new TestItems {/*34*/ IsSelected = false,   ID = 0x217,  ItemName = "3C-07",    ItemDesc = "Irregular Procedure - New Authentication during Link Synchronization",  IsOutVideo = "X", TestResult = "Incomplete"},
                new TestItems {/*35*/ IsSelected = false,   ID = 0x218,  ItemName = "3C-08",    ItemDesc = "Irregular Procedure - Rx Certificate invalid",  IsOutVideo = "X", TestResult = "Incomplete"},
                new TestItems {/*36*/ IsSelected = false,   ID = 0x219,  ItemName = "3C-09",    ItemDesc = "",  IsOutVideo = "X", TestResult = "Incomplete"},
                new TestItems {/*37*/ IsSelected = false,   ID = 0x312,  ItemName = "3C-09-1", ItemDesc = "Irregular Procedure - Invalid H' Invalid H'"  ,        IsOutVideo = "X", TestResult = "Incomplete"},
                new TestItems {/*38*/ IsSelected = false,   ID = 0x313,  ItemName = "3C-09-2", ItemDesc = "Irregular Procedure - AKE_Send_H_prime timeout Not sending H' with Paired Receiver ID"  ,        IsOutVideo = "X", TestResult = "Incomplete"},
                new TestItems {/*39*/ IsSelected = false,   ID = 0x21A,  ItemName = "3C-10",    ItemDesc = "",  IsOutVideo = "X", TestResult = "Incomplete"},
                new TestItems {/*40*/ IsSelected = false,   ID = 0x315,  ItemName = "3C-10-1", ItemDesc = "Irregular Procedure - Locality Failure Invalid L' Invalid L'"  ,        IsOutVideo = "X", TestResult = "Incomplete"},
                new TestItems {/*41*/ IsSelected = false,   ID = 0x316,  ItemName = "3C-10-2", ItemDesc = "Irregular Procedure - Locality Failure time out Not sending L'"  ,        IsOutVideo = "X", TestResult = "Incomplete"},
                new TestItems {/*42*/ IsSelected = false,   ID = 0x104,  ItemName = "3C Upstream With Transmitter Repeater",   ItemDesc = "",        IsOutVideo = "X", TestResult = "Incomplete"},
                new TestItems {/*43*/ IsSelected = false,   ID = 0x21B,  ItemName = "3C-11",    ItemDesc = "Regular Procedure - Transmitter - DUT -Repeater (With stored km)",  IsOutVideo = "O", TestResult = "Incomplete"},
                new TestItems {/*44*/ IsSelected = false,   ID = 0x21C,  ItemName = "3C-12",    ItemDesc = "Regular Procedure - Receiver disconnected after AKE_Init",  IsOutVideo = "X", TestResult = "Incomplete"},
                new TestItems {/*45*/ IsSelected = false,   ID = 0x21D,  ItemName = "3C-13",    ItemDesc = "Regular Procedure - Receiver disconnected after Km",  IsOutVideo = "X", TestResult = "Incomplete"},
                new TestItems {/*46*/ IsSelected = false,   ID = 0x21E,  ItemName = "3C-14",    ItemDesc = "Regular Procedure - Receiver disconnected after locality check",  IsOutVideo = "X", TestResult = "Incomplete"},
                new TestItems {/*47*/ IsSelected = false,   ID = 0x21F,  ItemName = "3C-15",    ItemDesc = "Regular Procedure - Receiver disconnected after ks",  IsOutVideo = "X", TestResult = "Incomplete"},
                new TestItems {/*48*/ IsSelected = false,   ID = 0x220,  ItemName = "3C-16",    ItemDesc = "Irregular Procedure - Timeout of Receiver ID list Not sending Receiver ID list"  ,        IsOutVideo = "X", TestResult = "Incomplete"},
                new TestItems {/*49*/ IsSelected = false,   ID = 0x221,  ItemName = "3C-17",    ItemDesc = "Irregular Procedure - Verify V'",  IsOutVideo = "X", TestResult = "Incomplete"},
                new TestItems {/*50*/ IsSelected = false,   ID = 0x222,  ItemName = "3C-18",    ItemDesc = "Irregular Procedure - DEVICE_COUNT",  IsOutVideo = "X", TestResult = "Incomplete"},
                new TestItems {/*51*/ IsSelected = false,   ID = 0x223,  ItemName = "3C-19",    ItemDesc = "Irregular Procedure - DEPTH",  IsOutVideo = "X", TestResult = "Incomplete"},
                new TestItems {/*52*/ IsSelected = false,   ID = 0x224,  ItemName = "3C-20",    ItemDesc = "Irregular Procedure - MAX_DEVS_EXCEEDED",  IsOutVideo = "X", TestResult = "Incomplete"},
                new TestItems {/*53*/ IsSelected = false,   ID = 0x225,  ItemName = "3C-21",    ItemDesc = "Irregular Procedure - MAX_CASCADE_EXCEEDED",  IsOutVideo = "X", TestResult = "Incomplete"},
                new TestItems {/*54*/ IsSelected = false,   ID = 0x226,  ItemName = "3C-22",    ItemDesc = "Regular Procedure - Repeater with zero downstream device"  ,        IsOutVideo = "X", TestResult = "Incomplete"},
                new TestItems {/*55*/ IsSelected = false,   ID = 0x227,  ItemName = "3C-23",    ItemDesc = "Regular Procedure - Propagation of HDCP_2_0_REPEATER_DOWNSTREAM flag"  ,        IsOutVideo = "O", TestResult = "Incomplete"},
                new TestItems {/*56*/ IsSelected = false,   ID = 0x228,  ItemName = "3C-24",    ItemDesc = "Regular Procedure - Propagation of HDCP1_DEVICE_DOWNSTREAM flag",  IsOutVideo = "O", TestResult = "Incomplete"},
                new TestItems {/*57*/ IsSelected = false,   ID = 0x229,  ItemName = "3C-25",    ItemDesc = "",  IsOutVideo = "O", TestResult = "Incomplete"},
                new TestItems {/*58*/ IsSelected = false,   ID = 0x31A,  ItemName = "3C-25T0", ItemDesc = "Regular Procedure - Content Stream Management - Valid M'"  ,        IsOutVideo = "O", TestResult = "Incomplete"},
                new TestItems {/*59*/ IsSelected = false,   ID = 0x31B,  ItemName = "3C-25T1", ItemDesc = "Irregular Procedure - Content Stream Management - Invalid M'" ,        IsOutVideo = "X", TestResult = "Incomplete"},
                new TestItems {/*60*/ IsSelected = false,   ID = 0x31C,  ItemName = "3C-25T2", ItemDesc = "Irregular Procedure - Content Stream Management - Timeout of RepeaterAuth_Stream_Ready message",  IsOutVideo = "X", TestResult = "Incomplete"},
            };

        /// <summary>
        /// String-keyed tables whose values are arrays of direction and function-index pairs; they
        /// start empty here.
        /// </summary>
        public static Dictionary<String, UpItemsFunc[]> UpItemFunc = new Dictionary<string, UpItemsFunc[]>();
        public static Dictionary<String, DownItemsFunc[]> DownItemFunc = new Dictionary<string, DownItemsFunc[]>();

        /// <summary>
        /// One byte per entry of InitTestItems, so 61 here. C# runs static initializers in textual
        /// order within a file, so this line must stay below InitTestItems. If it were moved above,
        /// Length would be read from a null array and type initialization would fail.
        /// </summary>
        public static byte[] UpItemsInter = new byte[RepeaterModule.InitTestItems.Length];

        /// <summary>
        /// Separate engine core instances for the source and sink roles, created when the type is
        /// initialized; the two flags below start false.
        /// </summary>
        public static hdcp2xTE_core                     SourceTE_core        = new hdcp2xTE_core();
        public static hdcp2xTE_core                     SinkTE_core          = new hdcp2xTE_core();
        public static bool                             g_SourceTEInitialized = false;
        public static bool                             g_SinkTEInitialized   = false;
        /// <summary>
        /// Typed as Object, so callers must cast. EnableStartBtn casts g_startbutton to Button, and
        /// a value that is not a Button makes that cast yield null.
        /// </summary>
        public static Object           Log_Win            = null;
        public static Object           Log_ExtWin         = null;
        public static Object           g_startbutton      = null;
        public static Object           g_rtfItem          = null;

        private static int             g_Repeat_Times     = 1;
        /// <summary>
        /// Countdown length passed to every dialog this file opens. It is 60 for NoSupport and for
        /// DetectVideoCheckResult when no video is expected, and 60 × 10 = 600 when video is
        /// expected.
        /// </summary>
        private static int             g_TimerCount       = 60;

        private static string g_SettingInfo;
        private static HTMLReportEngine.Report report = null;
        private static DataSet dataSet = null;
        private static DataTable dataTable = null;
        private static bool g_IsGenerateReport = true;
        /// <summary>
        /// Must be set before SetStatusInfo is called, which dereferences it without a null check.
        /// </summary>
        private static TextBlock g_StatusTextBlock = null;
        /// <summary>
        /// Index into InitTestItems of the item focused in the tree. At -1 nothing is selected, and
        /// NoSupport would then index out of range, so it must be set before it is called.
        /// </summary>
        private static int g_FocusItem = -1;
        /// <summary>
        /// Three shared paragraphs that the rich-text helpers put into a box: slot 0 for the
        /// video-check and error-code views, and slots 1 and 2 alternated by index parity. A WPF
        /// Block belongs to at most one document, so each helper clears the box first. Adding a
        /// paragraph to a second box while another box still holds it throws.
        /// </summary>
        public static Paragraph[] newExternalParagraph = 
        { 
            new Paragraph(new Run("")), 
            new Paragraph(new Run("")), 
            new Paragraph(new Run("")) 
        };

        public static uint g_otp = 0;

        private static uint Permissions = 0;

        /// <summary>
        /// Uses the same numbers 0 to 3 as MessageBoxWin's video-type enum, so an int passed
        /// between them keeps its meaning.
        /// </summary>
        private enum _OutVideoTypeEnum
        {
            E_GoodVideoWithHDCP = 0,
            E_VideoSnow = 1,
            E_NoVideo = 2,
            E_PartVideoMute = 3,
        };
        /// <summary>
        /// Starts at E_NoVideo, which is 2.
        /// </summary>
        private static int g_OutVideoType = (int)_OutVideoTypeEnum.E_NoVideo;


        /// <summary>
        /// volatile, so a thread polling these sees the latest value written by another thread
        /// without locking; it does not make read-modify-write updates atomic. 0xFFFF (65535) lies
        /// above every ID in InitTestItems, the highest of which is 0x31C.
        /// </summary>
        private static volatile int  sinktestitem = 0xFFFF;
        private static volatile int  sourcetestitem = 0xFFFF;
        private static volatile bool g_SourceContinue = true;
        /// <summary>
        /// Any nonzero value makes DetectVideoCheckResult record a failure, whatever the item or
        /// error code.
        /// </summary>
        private static volatile uint g_SourceError = 0x00;
        private static volatile bool g_SourceEnd = false;

        private void SetStatusInfo(string txt)
        {
            // BeginInvoke queues the update on the block's UI thread and returns at once, so the
            // text may not show yet when this returns. Several quick calls apply in queue order,
            // and the last one wins.
            g_StatusTextBlock.Dispatcher.BeginInvoke(new Action(delegate
            {
                g_StatusTextBlock.Text = txt;
            }));
        }
        /// <summary>
        /// Follows the same asynchronous pattern. g_startbutton must hold a Button; otherwise the
        /// as-cast yields null and the call throws before anything is queued.
        /// </summary>
        private void EnableStartBtn(bool bEnable)
        {
            (RepeaterModule.g_startbutton as Button).Dispatcher.BeginInvoke(new Action(delegate
            {
                (RepeaterModule.g_startbutton as Button).IsEnabled = bEnable;
            }));      
        }
        private static void AutoScrollToCurrentVideoChk(RichTextBox rtb, int index)
        {
            // Invoke runs the delegate on the box's UI thread and waits for it. The caller
            // continues only once the box holds paragraph 0 followed by a line break.
            rtb.Dispatcher.Invoke(new Action(
                delegate
                    {
                        rtb.Document.Blocks.Clear();
                        rtb.Document.Blocks.Add(RepeaterModule.newExternalParagraph[0]);
                        rtb.AppendText("\r\n");
                    }));
        }
        private static void ClearRichTextBox(RichTextBox rtb)
        {
            // Synchronous like the others: the box is empty when this returns, which also releases
            // any shared paragraph it held so another box can take it.
            rtb.Dispatcher.Invoke(new Action(
                delegate
                    {
                        rtb.Document.Blocks.Clear();
                    }));
        }
        private static void AutoScrollToCurrentResult(RichTextBox rtb, int index)
        {
            rtb.Dispatcher.Invoke(new Action(
                delegate
                    {
                        rtb.Document.Blocks.Clear();
                        // An even index shows paragraph 1 and an odd index shows paragraph 2:
                        // index 4 picks slot 1 and index 7 picks slot 2. A negative odd index
                        // gives remainder -1, which also falls to slot 2.
                        if (index % 2 == 0) rtb.Document.Blocks.Add(RepeaterModule.newExternalParagraph[1]);
                        else rtb.Document.Blocks.Add(RepeaterModule.newExternalParagraph[2]);
                        rtb.AppendText("\r\n");
                    }));
        }

        private static void AutoScrollToCurrentResult_ErrorCode(RichTextBox rtb, uint error, int index)
        {
            rtb.Dispatcher.Invoke(new Action(
                delegate
                    {
                        rtb.Document.Blocks.Clear();
                        rtb.Document.Blocks.Add(RepeaterModule.newExternalParagraph[0]);
                        rtb.AppendText("\r\n");
                    }));
        }
        private static void ClearRichTextBox2(RichTextBox rtb, uint error, int index)
        {
            rtb.Dispatcher.Invoke(new Action(
                delegate
                    {
                        rtb.Document.Blocks.Clear();
                    }));
        }

        private static void GarbageCollect(RichTextBox rtb, uint error, int index)
        {
            // The whole body runs on the UI thread while the caller waits, so the forced
            // collection freezes the window until it finishes. The box is emptied first, so the
            // blocks it held are no longer reachable through it when the collection runs.
            rtb.Dispatcher.Invoke(new Action(
                delegate
                    {
                        rtb.Document.Blocks.Clear();
                        GC.Collect();
                        // Waits for finalizers queued by that collection before the new paragraph
                        // is added.
                        GC.WaitForPendingFinalizers();

                        if (index % 2 == 0) rtb.Document.Blocks.Add(RepeaterModule.newExternalParagraph[1]);
                        else rtb.Document.Blocks.Add(RepeaterModule.newExternalParagraph[2]);
                        rtb.AppendText("\r\n");
                    }));
        }
        private static void NoSupport(TestItems currentitem)
        {
            // The title and text come from InitTestItems[g_FocusItem], not from currentitem.
            // ShowDialog blocks the caller until the user answers or the g_TimerCount countdown
            // runs out.
            int i = g_FocusItem;
            {
                MessageBoxWin ctm = new MessageBoxWin(RepeaterModule.InitTestItems[i].ItemName, String.Format("Item {0} test is not supported yet!", RepeaterModule.InitTestItems[i].ItemName), g_TimerCount);
                ctm.ShowDialog();
            }
        }
        /* Show Video Check Results */

        private static int DetectVideoCheckResult(TestItems currentitem, int errorcode=0)
        {
            // Starts as a pass and drops to 0 in three cases: the item does not expect video (any
            // value other than "O"), the caller passed a nonzero errorcode, or g_SourceError is
            // set. For example, 3A-01 ("O") with errorcode 0 and g_SourceError 0 stays 1, while
            // 3A-02 ("X") becomes 0.
            int testretvalue = 1;   //0: fail, 1: success

            if (currentitem.IsOutVideo != "O" || errorcode != 0 || g_SourceError != 0x00) testretvalue = 0;    //overwrite if source error occurs
            // Fixed at E_NoVideo (2) and handed to the dialog as its starting video type.
            int defaultVideoType = (int)_OutVideoTypeEnum.E_NoVideo;

            {
                // The countdown is ten times longer when video is expected and no error was
                // passed: with g_TimerCount 60 the dialog gets 600 instead of 60. g_SourceError
                // does not affect this length, only the pass flag.
                ResultChkDialog reswin = new ResultChkDialog(testretvalue == 1,  currentitem.ItemName, (currentitem.IsOutVideo == "O" &&
                                                                                                                            errorcode == 0) ?    
                            g_TimerCount * 10 : g_TimerCount, defaultVideoType);
                // The dialog reports the chosen video type through SetVideoStatus. Subscribing
                // before ShowDialog means reports made while the dialog is open are received.
                reswin.OnVideoCheckEvent += new ResultChkDialog.VideoCheckEvent(RepeaterModule.SetVideoStatus);
                reswin.ShowDialog();
            }

            // Returns 0 in every case. The pass or fail flag only reaches the dialog, and the
            // video type comes back through the event.
            return 0;
        }
    }
}
