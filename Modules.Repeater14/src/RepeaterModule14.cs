using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using HDCP1xBasic;
using HTMLReportEngine14;
using Infrastructure;
using Infrastructure.Extensions;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using Microsoft.Win32;
using Modules.Transmitter14;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxResult = System.Windows.MessageBoxResult;

namespace Modules.Repeater14
{

    /// <summary>
    /// All state except the constructor's work lives in static members, so every instance and both
    /// runner threads share one set of tables, controls, counters and cores; only the constructor
    /// and the two overrides below are per instance.
    /// </summary>
    public class RepeaterModule14 : ModuleBase
    {
        /// <summary>
        /// Reads the permission mask and, when bit 0x200 is set, builds the item-to-function
        /// tables. Each step uses ++indx, so indx is the position of the matching row in
        /// InitTestItems, and the dictionary key is that row's ItemName. The step order therefore
        /// has to mirror InitTestItems exactly, or functions end up bound to the wrong item. The
        /// tables are static, and assigning through the dictionary indexer replaces an existing
        /// key, so constructing a second instance rewrites the same 44 entries instead of throwing.
        /// </summary>
        public RepeaterModule14(IUnityContainer container, IRegionManager regionManager)
            : base(container, regionManager)
        {
            // Opens HKEY_CURRENT_USER\SOFTWARE for read-write and then its HDCP subkey as
            // writable; OpenSubKey returns null when the HDCP subkey is absent, in which case
            // Permissions keeps its previous value, 0 on first use.
            RegistryKey myKey = Microsoft.Win32.Registry.CurrentUser;
            RegistryKey oKey = myKey.OpenSubKey("SOFTWARE", RegistryKeyPermissionCheck.ReadWriteSubTree);
            RegistryKey retKey = oKey.OpenSubKey("HDCP", true);
            if (retKey != null)
            {
                // Convert.ToUInt32 takes the stored object as it is: a DWORD value is converted
                // numerically and a string must hold a decimal number, so "512" gives 0x200.
                Permissions = Convert.ToUInt32(retKey.GetValue("Permissions", ""));
            }

            // Closes the root handle once the value has been read; nothing later in the class
            // reads the registry again.
            myKey.Close();
            // Without bit 0x200 the function tables stay empty, so both runners skip every item.
            if ((Permissions & 0x00000200) == 0)
            {
                // Returning here also leaves the three log paragraphs with their default brushes
                // and every UpItemsInter entry at its default of 0.
                return;
            }

            //use different color to show different test item paragraph
            newExternalParagraph[0].Foreground = Brushes.Black;
            // Paragraph 0 becomes the banner each runner places at the top of its log before
            // initializing its core; paragraphs 1 and 2 alternate by the parity of the trial
            // counter, so consecutive trials show different backgrounds.
            newExternalParagraph[0].Background = Brushes.LightGray;
            newExternalParagraph[1].Foreground = Brushes.Black;
            newExternalParagraph[1].Background = Brushes.LightSkyBlue;
            newExternalParagraph[2].Foreground = Brushes.Black;
            newExternalParagraph[2].Background = Brushes.LightSeaGreen;
            // indx tracks the position in InitTestItems; every row of that array, group headers
            // included, gets one ++indx, ending at 54 for the 55th and last row.
            int indx = 0;

            // Group header rows such as this one get only an UpItemsInter value and no function
            // entries, so neither runner executes them and the sink writes no report row for them.
            UpItemsInter[indx] = 0;	// i-1. 3A Downstream With Receiver
            UpItemsInter[++indx] = 0;	// i-1. 3A-01 Regular procedure: With HDMI-capable Receiver
            // The key is read from InitTestItems rather than written out, so here it resolves to
            // "3A-01". Up entries drive run_repeater_source: each Func_Indx is cast to uint and
            // passed, with Dir and TimeOut, to TE_CallRepeaterSourceFunc in array order. 3A-01 has
            // IsOutVideo "O", so the sink checks video for it.
            UpItemFunc[InitTestItems[indx].ItemName] = new UpItemsFunc[]	// 3A-01 Regular procedure: With HDMI-capable Receiver
                                                           {
                                                               new UpItemsFunc
                                                                   {
                                                                       // Dir is passed through as the direction argument of
                                                                       // the source call; every up entry in this table uses
                                                                       // "tx".
                                                                       Dir = "tx",
                                                                       Func_Indx = Repeater_UpFunc_Indx.RepUp_3A_01,
                                                                       TimeOut = 10000
                                                                   }
                                                           };
            // Down entries drive run_repeater_sink: each OTP string is parsed as hexadecimal right
            // before its call, so "0" becomes 0, and a nonzero return from any function ends that
            // item's list and triggers a reset call on the sink core.
            DownItemFunc[InitTestItems[indx].ItemName] = new DownItemsFunc[]	// 3A-01 Regular procedure: With HDMI-capable Receiver
                                                           {
                                                               new DownItemsFunc
                                                                   {
                                                                       // run_repeater_sink passes an empty string in the
                                                                       // direction slot rather than this Dir value.
                                                                       Dir = "rx",
                                                                       Func_Indx = Repeater_DownFunc_Indx.RepDown_3A_01,
                                                                       OTP = "0"
                                                                   }
                                                           };

            // indx is 2 here, so the key is "3A-02". The source checks only UpItemFunc and the
            // sink only DownItemFunc, so an item added to one table but not the other leaves the
            // two sides running different item lists. 3A-02 has IsOutVideo "X", so no video check.
            UpItemsInter[++indx] = 0;	// i-2. 3A-02 Irregular procedure: (First Part of Authentication) HDCP port access
            UpItemFunc[InitTestItems[indx].ItemName] = new UpItemsFunc[]	// 3A-02 Irregular procedure: (First Part of Authentication) HDCP port access
                                                           {
                                                               new UpItemsFunc
                                                                   {
                                                                       Dir = "tx",
                                                                       Func_Indx = Repeater_UpFunc_Indx.RepUp_3A_02,
                                                                       TimeOut = 10000
                                                                   }
                                                           };
            DownItemFunc[InitTestItems[indx].ItemName] = new DownItemsFunc[]	// 3A-02 Irregular procedure: (First Part of Authentication) HDCP port access
                                                           {
                                                               new DownItemsFunc
                                                                   {
                                                                       Dir = "rx",
                                                                       Func_Indx = Repeater_DownFunc_Indx.RepDown_3A_02,
                                                                       OTP = "0"
                                                                   }
                                                           };

            // Key "3A-03" at indx 3. Like every item here except 3C-I-02, each side has a
            // one-element function list.
            UpItemsInter[++indx] = 0;	// i-3. 3A-03 Irregular procedure: (First Part of Authentication) Verify Bksv
            UpItemFunc[InitTestItems[indx].ItemName] = new UpItemsFunc[]	// 3A-03 Irregular procedure: (First Part of Authentication) Verify Bksv
                                                           {
                                                               new UpItemsFunc
                                                                   {
                                                                       Dir = "tx",
                                                                       Func_Indx = Repeater_UpFunc_Indx.RepUp_3A_03,
                                                                       TimeOut = 10000
                                                                   }
                                                           };
            DownItemFunc[InitTestItems[indx].ItemName] = new DownItemsFunc[]	// 3A-03 Irregular procedure: (First Part of Authentication) Verify Bksv
                                                           {
                                                               new DownItemsFunc
                                                                   {
                                                                       Dir = "rx",
                                                                       Func_Indx = Repeater_DownFunc_Indx.RepDown_3A_03,
                                                                       OTP = "0"
                                                                   }
                                                           };

            // Key "3A-04" at indx 4. Every up entry in the table carries TimeOut 10000, which is
            // handed to the source call unchanged.
            UpItemsInter[++indx] = 0;	// i-4. 3A-04 Irregular procedure: (First Part of Authentication) Verify R0'
            UpItemFunc[InitTestItems[indx].ItemName] = new UpItemsFunc[]	// 3A-04 Irregular procedure: (First Part of Authentication) Verify R0'
                                                           {
                                                               new UpItemsFunc
                                                                   {
                                                                       Dir = "tx",
                                                                       Func_Indx = Repeater_UpFunc_Indx.RepUp_3A_04,
                                                                       TimeOut = 10000
                                                                   }
                                                           };
            DownItemFunc[InitTestItems[indx].ItemName] = new DownItemsFunc[]	// 3A-04 Irregular procedure: (First Part of Authentication) Verify R0'
                                                           {
                                                               new DownItemsFunc
                                                                   {
                                                                       Dir = "rx",
                                                                       Func_Indx = Repeater_DownFunc_Indx.RepDown_3A_04,
                                                                       OTP = "0"
                                                                   }
                                                           };

            // Key "3A-05" at indx 5, the last 3A item and one of the two 3A items with IsOutVideo
            // "O"; the next ++indx lands on the 3B header at position 6.
            UpItemsInter[++indx] = 0;	// i-5. 3A-05 Regular procedure: With DVI Receiver
            UpItemFunc[InitTestItems[indx].ItemName] = new UpItemsFunc[]	// 3A-05 Regular procedure: With DVI Receiver
                                                           {
                                                               new UpItemsFunc
                                                                   {
                                                                       Dir = "tx",
                                                                       Func_Indx = Repeater_UpFunc_Indx.RepUp_3A_05,
                                                                       TimeOut = 10000
                                                                   }
                                                           };
            DownItemFunc[InitTestItems[indx].ItemName] = new DownItemsFunc[]	// 3A-05 Regular procedure: With DVI Receiver
                                                           {
                                                               new DownItemsFunc
                                                                   {
                                                                       Dir = "rx",
                                                                       Func_Indx = Repeater_DownFunc_Indx.RepDown_3A_05,
                                                                       OTP = "0"
                                                                   }
                                                           };

            ///*以下为3B Downstream With Repeater*/
            UpItemsInter[++indx] = 0;	// i-1. 3B Downstream With Repeater
            // 3B-01 at indx 7 is a parent row with no function entries, so its IsSelected value
            // has no effect on either runner and it gets no report row; its children 3B-01a and
            // 3B-01b carry the work.
            UpItemsInter[++indx] = 0;	// i-2. 3B-01 Regular procedure: With Repeater

            // Key "3B-01a" at indx 8; both 3B-01 children have IsOutVideo "O", so the sink checks
            // video for them.
            UpItemsInter[++indx] = 0;	// i-2_1. 3B-01a Regular procedure: With Repeater - DEVICE_COUNT!=0
            UpItemFunc[InitTestItems[indx].ItemName] = new UpItemsFunc[]	// 3B-01a Regular procedure: With Repeater - DEVICE_COUNT!=0
                                                           {
                                                               new UpItemsFunc
                                                                   {
                                                                       Dir = "tx",
                                                                       Func_Indx = Repeater_UpFunc_Indx.RepUp_3B_01a,
                                                                       TimeOut = 10000
                                                                   }
                                                           };
            DownItemFunc[InitTestItems[indx].ItemName] = new DownItemsFunc[]	// 3B-01a Regular procedure: With Repeater - DEVICE_COUNT!=0
                                                           {
                                                               new DownItemsFunc
                                                                   {
                                                                       Dir = "rx",
                                                                       Func_Indx = Repeater_DownFunc_Indx.RepDown_3B_01a,
                                                                       OTP = "0"
                                                                   }
                                                           };

            // Key "3B-01b" at indx 9. The trailing comments on these lines are labels only; the
            // key always comes from InitTestItems.
            UpItemsInter[++indx] = 0;	// i-2_2. 3B-01b Regular procedure: With Repeater - DEVICE_COUNT=0
            UpItemFunc[InitTestItems[indx].ItemName] = new UpItemsFunc[]	// 3B-01b Regular procedure: With Repeater - DEVICE_COUNT=0
                                                           {
                                                               new UpItemsFunc
                                                                   {
                                                                       Dir = "tx",
                                                                       Func_Indx = Repeater_UpFunc_Indx.RepUp_3B_01b,
                                                                       TimeOut = 10000
                                                                   }
                                                           };
            DownItemFunc[InitTestItems[indx].ItemName] = new DownItemsFunc[]	// 3B-01b Regular procedure: With Repeater - DEVICE_COUNT=0
                                                           {
                                                               new DownItemsFunc
                                                                   {
                                                                       Dir = "rx",
                                                                       Func_Indx = Repeater_DownFunc_Indx.RepDown_3B_01b,
                                                                       OTP = "0"
                                                                   }
                                                           };

            // Key "3B-02" at indx 10, back at the second level after the two 3B-01 children; from
            // here to the end of 3B every item has IsOutVideo "X".
            UpItemsInter[++indx] = 0;	// i-3. 3B-02 Irregular procedure: (Second Part of Authentication) Timeout of KSV list READY
            UpItemFunc[InitTestItems[indx].ItemName] = new UpItemsFunc[]	// 3B-02 Irregular procedure: (Second Part of Authentication) Timeout of KSV list READY
                                                           {
                                                               new UpItemsFunc
                                                                   {
                                                                       Dir = "tx",
                                                                       Func_Indx = Repeater_UpFunc_Indx.RepUp_3B_02,
                                                                       TimeOut = 10000
                                                                   }
                                                           };
            DownItemFunc[InitTestItems[indx].ItemName] = new DownItemsFunc[]	// 3B-02 Irregular procedure: (Second Part of Authentication) Timeout of KSV list READY
                                                           {
                                                               new DownItemsFunc
                                                                   {
                                                                       Dir = "rx",
                                                                       Func_Indx = Repeater_DownFunc_Indx.RepDown_3B_02,
                                                                       OTP = "0"
                                                                   }
                                                           };

            // 3B-03 at indx 11 is another parent row without functions; its children follow at 12
            // and 13.
            UpItemsInter[++indx] = 0;	// i-4. 3B-03 Irregular procedure: (Second Part of Authentication) Verify V'

            // Key "3B-03a" at indx 12.
            UpItemsInter[++indx] = 0;	// i-4_1. 3B-03a Irregular procedure: (Second Part of Authentication) Verify V' - DEVICE_COUNT!=0
            UpItemFunc[InitTestItems[indx].ItemName] = new UpItemsFunc[]	// 3B-03a Irregular procedure: (Second Part of Authentication) Verify V' - DEVICE_COUNT!=0
                                                           {
                                                               new UpItemsFunc
                                                                   {
                                                                       Dir = "tx",
                                                                       Func_Indx = Repeater_UpFunc_Indx.RepUp_3B_03a,
                                                                       TimeOut = 10000
                                                                   }
                                                           };
            DownItemFunc[InitTestItems[indx].ItemName] = new DownItemsFunc[]	// 3B-03a Irregular procedure: (Second Part of Authentication) Verify V' - DEVICE_COUNT!=0
                                                           {
                                                               new DownItemsFunc
                                                                   {
                                                                       Dir = "rx",
                                                                       Func_Indx = Repeater_DownFunc_Indx.RepDown_3B_03a,
                                                                       OTP = "0"
                                                                   }
                                                           };

            // Key "3B-03b" at indx 13.
            UpItemsInter[++indx] = 0;	// i-4_2. 3B-03b Irregular procedure: (Second Part of Authentication) Verify V' - DEVICE_COUNT=0
            UpItemFunc[InitTestItems[indx].ItemName] = new UpItemsFunc[]	// 3B-03b Irregular procedure: (Second Part of Authentication) Verify V' - DEVICE_COUNT=0
                                                           {
                                                               new UpItemsFunc
                                                                   {
                                                                       Dir = "tx",
                                                                       Func_Indx = Repeater_UpFunc_Indx.RepUp_3B_03b,
                                                                       TimeOut = 10000
                                                                   }
                                                           };
            DownItemFunc[InitTestItems[indx].ItemName] = new DownItemsFunc[]	// 3B-03b Irregular procedure: (Second Part of Authentication) Verify V' - DEVICE_COUNT=0
                                                           {
                                                               new DownItemsFunc
                                                                   {
                                                                       Dir = "rx",
                                                                       Func_Indx = Repeater_DownFunc_Indx.RepDown_3B_03b,
                                                                       OTP = "0"
                                                                   }
                                                           };

            // Key "3B-04" at indx 14.
            UpItemsInter[++indx] = 0;	// i-5. 3B-04 Irregular procedure: (Second Part of Authentication) MAX_DEVS_EXCEEDED
            UpItemFunc[InitTestItems[indx].ItemName] = new UpItemsFunc[]	// 3B-04 Irregular procedure: (Second Part of Authentication) MAX_DEVS_EXCEEDED
                                                           {
                                                               new UpItemsFunc
                                                                   {
                                                                       Dir = "tx",
                                                                       Func_Indx = Repeater_UpFunc_Indx.RepUp_3B_04,
                                                                       TimeOut = 10000
                                                                   }
                                                           };
            DownItemFunc[InitTestItems[indx].ItemName] = new DownItemsFunc[]	// 3B-04 Irregular procedure: (Second Part of Authentication) MAX_DEVS_EXCEEDED
                                                           {
                                                               new DownItemsFunc
                                                                   {
                                                                       Dir = "rx",
                                                                       Func_Indx = Repeater_DownFunc_Indx.RepDown_3B_04,
                                                                       OTP = "0"
                                                                   }
                                                           };

            // Key "3B-05" at indx 15, the last 3B item; the first 3C header follows at 16.
            UpItemsInter[++indx] = 0;	// i-6. 3B-05 Irregular procedure: (Second Part of Authentication) MAX_CASCADE_EXCEEDED
            UpItemFunc[InitTestItems[indx].ItemName] = new UpItemsFunc[]	// 3B-05 Irregular procedure: (Second Part of Authentication) MAX_CASCADE_EXCEEDED
                                                           {
                                                               new UpItemsFunc
                                                                   {
                                                                       Dir = "tx",
                                                                       Func_Indx = Repeater_UpFunc_Indx.RepUp_3B_05,
                                                                       TimeOut = 10000
                                                                   }
                                                           };
            DownItemFunc[InitTestItems[indx].ItemName] = new DownItemsFunc[]	// 3B-05 Irregular procedure: (Second Part of Authentication) MAX_CASCADE_EXCEEDED
                                                           {
                                                               new DownItemsFunc
                                                                   {
                                                                       Dir = "rx",
                                                                       Func_Indx = Repeater_DownFunc_Indx.RepDown_3B_05,
                                                                       OTP = "0"
                                                                   }
                                                           };


            ///*以下为3C Upstream*/
            UpItemsInter[++indx] = 0;	// i-1. 3C Upstream With Transmitter Receiver
            // 3C-I-01 at indx 17 is a parent row; its six children 3C-I-01a to 3C-I-01f occupy
            // positions 18 to 23, and all six have IsOutVideo "O".
            UpItemsInter[++indx] = 0;	// i-2. 3C-I-01 Regular Procedure - Transmitter-DUT-Receiver

            // Key "3C-I-01a" at indx 18.
            UpItemsInter[++indx] = 0;	// i-2a. 3C-I-01a Regular Procedure - Transmitter-DUT-Receiver - Repeater_1.1Features_Supported=No, Combined-read
            UpItemFunc[InitTestItems[indx].ItemName] = new UpItemsFunc[]	// 3C-I-01a Regular Procedure - Transmitter-DUT-Receiver - Repeater_1.1Features_Supported=No, Combined-read
                                                           {
                                                               new UpItemsFunc
                                                                   {
                                                                       Dir = "tx",
                                                                       Func_Indx = Repeater_UpFunc_Indx.RepUp_3C_I_01a,
                                                                       TimeOut = 10000
                                                                   }
                                                           };
            DownItemFunc[InitTestItems[indx].ItemName] = new DownItemsFunc[]	// 3C-I-01a Regular Procedure - Transmitter-DUT-Receiver - Repeater_1.1Features_Supported=No, Combined-read
                                                           {
                                                               new DownItemsFunc
                                                                   {
                                                                       Dir = "rx",
                                                                       Func_Indx = Repeater_DownFunc_Indx.RepDown_3C_I_01a,
                                                                       OTP = "0"
                                                                   }
                                                           };

            // Key "3C-I-01b" at indx 19.
            UpItemsInter[++indx] = 0;	// i-2b. 3C-I-01b Regular Procedure - Transmitter-DUT-Receiver - Repeater_1.1Features_Supported=No, Short-read
            UpItemFunc[InitTestItems[indx].ItemName] = new UpItemsFunc[]	// 3C-I-01b Regular Procedure - Transmitter-DUT-Receiver - Repeater_1.1Features_Supported=No, Short-read
                                                           {
                                                               new UpItemsFunc
                                                                   {
                                                                       Dir = "tx",
                                                                       Func_Indx = Repeater_UpFunc_Indx.RepUp_3C_I_01b,
                                                                       TimeOut = 10000
                                                                   }
                                                           };
            DownItemFunc[InitTestItems[indx].ItemName] = new DownItemsFunc[]	// 3C-I-01b Regular Procedure - Transmitter-DUT-Receiver - Repeater_1.1Features_Supported=No, Short-read
                                                           {
                                                               new DownItemsFunc
                                                                   {
                                                                       Dir = "rx",
                                                                       Func_Indx = Repeater_DownFunc_Indx.RepDown_3C_I_01b,
                                                                       OTP = "0"
                                                                   }
                                                           };

            // Key "3C-I-01c" at indx 20.
            UpItemsInter[++indx] = 0;	// i-2c. 3C-I-01c Regular Procedure - Transmitter-DUT-Receiver - Repeater_1.1Features_Supported=Yes, Write Ainfo=No, Combined-read
            UpItemFunc[InitTestItems[indx].ItemName] = new UpItemsFunc[]	// 3C-I-01c Regular Procedure - Transmitter-DUT-Receiver - Repeater_1.1Features_Supported=Yes, Write Ainfo=No, Combined-read
                                                           {
                                                               new UpItemsFunc
                                                                   {
                                                                       Dir = "tx",
                                                                       Func_Indx = Repeater_UpFunc_Indx.RepUp_3C_I_01c,
                                                                       TimeOut = 10000
                                                                   }
                                                           };
            DownItemFunc[InitTestItems[indx].ItemName] = new DownItemsFunc[]	// 3C-I-01c Regular Procedure - Transmitter-DUT-Receiver - Repeater_1.1Features_Supported=Yes, Write Ainfo=No, Combined-read
                                                           {
                                                               new DownItemsFunc
                                                                   {
                                                                       Dir = "rx",
                                                                       Func_Indx = Repeater_DownFunc_Indx.RepDown_3C_I_01c,
                                                                       OTP = "0"
                                                                   }
                                                           };

            // Key "3C-I-01d" at indx 21.
            UpItemsInter[++indx] = 0;	// i-2d. 3C-I-01d Regular Procedure - Transmitter-DUT-Receiver - Repeater_1.1Features_Supported=Yes, Write Ainfo=No, Short-read
            UpItemFunc[InitTestItems[indx].ItemName] = new UpItemsFunc[]	// 3C-I-01d Regular Procedure - Transmitter-DUT-Receiver - Repeater_1.1Features_Supported=Yes, Write Ainfo=No, Short-read
                                                           {
                                                               new UpItemsFunc
                                                                   {
                                                                       Dir = "tx",
                                                                       Func_Indx = Repeater_UpFunc_Indx.RepUp_3C_I_01d,
                                                                       TimeOut = 10000
                                                                   }
                                                           };
            DownItemFunc[InitTestItems[indx].ItemName] = new DownItemsFunc[]	// 3C-I-01d Regular Procedure - Transmitter-DUT-Receiver - Repeater_1.1Features_Supported=Yes, Write Ainfo=No, Short-read
                                                           {
                                                               new DownItemsFunc
                                                                   {
                                                                       Dir = "rx",
                                                                       Func_Indx = Repeater_DownFunc_Indx.RepDown_3C_I_01d,
                                                                       OTP = "0"
                                                                   }
                                                           };

            // Key "3C-I-01e" at indx 22.
            UpItemsInter[++indx] = 0;	// i-2e. 3C-I-01e Regular Procedure - Transmitter-DUT-Receiver - Repeater_1.1Features_Supported=Yes, Write Ainfo=Yes, Combined-read
            UpItemFunc[InitTestItems[indx].ItemName] = new UpItemsFunc[]	// 3C-I-01e Regular Procedure - Transmitter-DUT-Receiver - Repeater_1.1Features_Supported=Yes, Write Ainfo=Yes, Combined-read
                                                           {
                                                               new UpItemsFunc
                                                                   {
                                                                       Dir = "tx",
                                                                       Func_Indx = Repeater_UpFunc_Indx.RepUp_3C_I_01e,
                                                                       TimeOut = 10000
                                                                   }
                                                           };
            DownItemFunc[InitTestItems[indx].ItemName] = new DownItemsFunc[]	// 3C-I-01e Regular Procedure - Transmitter-DUT-Receiver - Repeater_1.1Features_Supported=Yes, Write Ainfo=Yes, Combined-read
                                                           {
                                                               new DownItemsFunc
                                                                   {
                                                                       Dir = "rx",
                                                                       Func_Indx = Repeater_DownFunc_Indx.RepDown_3C_I_01e,
                                                                       OTP = "0"
                                                                   }
                                                           };

            // Key "3C-I-01f" at indx 23, the last child of 3C-I-01.
            UpItemsInter[++indx] = 0;	// i-2f. 3C-I-01f Regular Procedure - Transmitter-DUT-Receiver - Repeater_1.1Features_Supported=Yes, Write Ainfo=Yes, Short-read
            UpItemFunc[InitTestItems[indx].ItemName] = new UpItemsFunc[]	// 3C-I-01f Regular Procedure - Transmitter-DUT-Receiver - Repeater_1.1Features_Supported=Yes, Write Ainfo=Yes, Short-read
                                                           {
                                                               new UpItemsFunc
                                                                   {
                                                                       Dir = "tx",
                                                                       Func_Indx = Repeater_UpFunc_Indx.RepUp_3C_I_01f,
                                                                       TimeOut = 10000
                                                                   }
                                                           };
            DownItemFunc[InitTestItems[indx].ItemName] = new DownItemsFunc[]	// 3C-I-01f Regular Procedure - Transmitter-DUT-Receiver - Repeater_1.1Features_Supported=Yes, Write Ainfo=Yes, Short-read
                                                           {
                                                               new DownItemsFunc
                                                                   {
                                                                       Dir = "rx",
                                                                       Func_Indx = Repeater_DownFunc_Indx.RepDown_3C_I_01f,
                                                                       OTP = "0"
                                                                   }
                                                           };

            // Key "3C-I-02" at indx 24, the only item with more than one up function; its
            // IsOutVideo is "X".
            UpItemsInter[++indx] = 0;	// i-3. 3C-I-02 Regular procedure: HDCP_HPD signal caused by user operation
            // The source runs these three steps in order: the item's function, then RepUp_MsgBox,
            // which is never sent to the core but opens a MessageBoxWin asking the user to
            // generate HPD, then RepUp_3C_I_02_hpd. The dialog opens only when the source runs off
            // the UI thread, and it sets no return value, so the error check after it sees the
            // first step's result.
            UpItemFunc[InitTestItems[indx].ItemName] = new UpItemsFunc[]	// 3C-I-02 Regular procedure: HDCP_HPD signal caused by user operation
                                                           {
                                                               new UpItemsFunc
                                                                   {
                                                                       Dir = "tx",
                                                                       Func_Indx = Repeater_UpFunc_Indx.RepUp_3C_I_02,
                                                                       TimeOut = 10000
                                                                   },
                                                               new UpItemsFunc
                                                                   {
                                                                       Dir = "tx",
                                                                       Func_Indx = Repeater_UpFunc_Indx.RepUp_MsgBox,
                                                                       TimeOut = 10000
                                                                   },
                                                               new UpItemsFunc
                                                                   {
                                                                       Dir = "tx",
                                                                       Func_Indx = Repeater_UpFunc_Indx.RepUp_3C_I_02_hpd,
                                                                       TimeOut = 10000
                                                                   }
                                                           };
            // The sink side of 3C-I-02 stays a single call; the user step exists only in the
            // source list.
            DownItemFunc[InitTestItems[indx].ItemName] = new DownItemsFunc[]	// 3C-I-02 Regular procedure: HDCP_HPD signal caused by user operation
                                                           {
                                                               new DownItemsFunc
                                                                   {
                                                                       Dir = "rx",
                                                                       Func_Indx = Repeater_DownFunc_Indx.RepDown_3C_I_02,
                                                                       OTP = "0"
                                                                   }
                                                           };

            // The key is "3C-I-03" at indx 25, taken from InitTestItems even though the trailing
            // label spells it 3C_I-03. This item has IsOutVideo "O".
            UpItemsInter[++indx] = 0;	// i-4. 3C_I-03 Irregular procedure: (First Part of Authentication) New Authentication
            UpItemFunc[InitTestItems[indx].ItemName] = new UpItemsFunc[]	// 3C_I-03 Irregular procedure: (First Part of Authentication) New Authentication
                                                           {
                                                               new UpItemsFunc
                                                                   {
                                                                       Dir = "tx",
                                                                       Func_Indx = Repeater_UpFunc_Indx.RepUp_3C_I_03,
                                                                       TimeOut = 10000
                                                                   }
                                                           };
            DownItemFunc[InitTestItems[indx].ItemName] = new DownItemsFunc[]	// 3C_I-03 Irregular procedure: (First Part of Authentication) New Authentication
                                                           {
                                                               new DownItemsFunc { 
                                                                   Dir = "rx",
                                                                   Func_Indx = Repeater_DownFunc_Indx.RepDown_3C_I_03,
                                                                   OTP = "0"
                                                               }
                                                           };

            // Key "3C-I-04" at indx 26, also with IsOutVideo "O".
            UpItemsInter[++indx] = 0;	// i-5. 3C_I-04 Irregular procedure: (Second Part of  Authentication) New Authentication
            UpItemFunc[InitTestItems[indx].ItemName] = new UpItemsFunc[]	// 3C_I-04 Irregular procedure: (Second Part of  Authentication) New Authentication
                                                           {
                                                               new UpItemsFunc
                                                                   {
                                                                       Dir = "tx",
                                                                       Func_Indx = Repeater_UpFunc_Indx.RepUp_3C_I_04,
                                                                       TimeOut = 10000
                                                                   }
                                                           };
            DownItemFunc[InitTestItems[indx].ItemName] = new DownItemsFunc[]	// 3C_I-04 Irregular procedure: (Second Part of  Authentication) New Authentication
                                                           {
                                                               new DownItemsFunc
                                                                   {
                                                                       Dir = "rx",
                                                                       Func_Indx = Repeater_DownFunc_Indx.RepDown_3C_I_04,
                                                                       OTP = "0"
                                                                   }
                                                           };

            // Key "3C-I-05" at indx 27, the third 3C-I item in a row with IsOutVideo "O".
            UpItemsInter[++indx] = 0;	// i-6. 3C-I-05 Irregular procedure: (Third Part of  Authentication) New Authentication
            UpItemFunc[InitTestItems[indx].ItemName] = new UpItemsFunc[]	// 3C-I-05 Irregular procedure: (Third Part of  Authentication) New Authentication
                                                           {
                                                               new UpItemsFunc
                                                                   {
                                                                       Dir = "tx",
                                                                       Func_Indx = Repeater_UpFunc_Indx.RepUp_3C_I_05,
                                                                       TimeOut = 10000
                                                                   }
                                                           };
            DownItemFunc[InitTestItems[indx].ItemName] = new DownItemsFunc[]	// 3C-I-05 Irregular procedure: (Third Part of  Authentication) New Authentication
                                                           {
                                                               new DownItemsFunc
                                                                   {
                                                                       Dir = "rx",
                                                                       Func_Indx = Repeater_DownFunc_Indx.RepDown_3C_I_05,
                                                                       OTP = "0"
                                                                   }
                                                           };

            // Key "3C-I-06" at indx 28, with IsOutVideo "X".
            UpItemsInter[++indx] = 0;	// i-7. 3C-I-06 Irregular procedure: (Second Part of  Authentication) Verify Bksv
            UpItemFunc[InitTestItems[indx].ItemName] = new UpItemsFunc[]	// 3C-I-06 Irregular procedure: (Second Part of  Authentication) Verify Bksv
                                                           {
                                                               new UpItemsFunc
                                                                   {
                                                                       Dir = "tx",
                                                                       Func_Indx = Repeater_UpFunc_Indx.RepUp_3C_I_06,
                                                                       TimeOut = 10000
                                                                   }
                                                           };
            DownItemFunc[InitTestItems[indx].ItemName] = new DownItemsFunc[]	// 3C-I-06 Irregular procedure: (Second Part of  Authentication) Verify Bksv
                                                           {
                                                               new DownItemsFunc
                                                                   {
                                                                       Dir = "rx",
                                                                       Func_Indx = Repeater_DownFunc_Indx.RepDown_3C_I_06,
                                                                       OTP = "0"
                                                                   }
                                                           };

            // Key "3C-I-07" at indx 29, the last 3C-I item; the second 3C header follows at 30.
            UpItemsInter[++indx] = 0;	// i-8. 3C-I-07 Irregular procedure: (Second Part of  Authentication) Verify R0'
            UpItemFunc[InitTestItems[indx].ItemName] = new UpItemsFunc[]	// 3C-I-07 Irregular procedure: (Second Part of  Authentication) Verify R0'
                                                           {
                                                               new UpItemsFunc
                                                                   {
                                                                       Dir = "tx",
                                                                       Func_Indx = Repeater_UpFunc_Indx.RepUp_3C_I_07,
                                                                       TimeOut = 10000
                                                                   }
                                                           };
            DownItemFunc[InitTestItems[indx].ItemName] = new DownItemsFunc[]	// 3C-I-07 Irregular procedure: (Second Part of  Authentication) Verify R0'
                                                           {
                                                               new DownItemsFunc
                                                                   {
                                                                       Dir = "rx",
                                                                       Func_Indx = Repeater_DownFunc_Indx.RepDown_3C_I_07,
                                                                       OTP = "0"
                                                                   }
                                                           };
            ///*以下为3C Upstream*/
            UpItemsInter[++indx] = 0;	// i-1. 3C-II-Upstream With Transmitter Repeater
            // 3C-II-01 at indx 31 is a parent row; its children 3C-II-01a to 3C-II-01f sit at 32
            // to 37, all with IsOutVideo "O".
            UpItemsInter[++indx] = 0;	// i-2. 3C-II-01 Transmitter - DUT - Repeater+Receiver

            // Key "3C-II-01a" at indx 32.
            UpItemsInter[++indx] = 0;	// i-3. 3C-II-01a Transmitter - DUT - Repeater+Receiver - Repeater_1.1Features_Supported=No, Combined-read
            UpItemFunc[InitTestItems[indx].ItemName] = new UpItemsFunc[]	// 3C-II-01a Transmitter - DUT - Repeater+Receiver - Repeater_1.1Features_Supported=No, Combined-read
                                                           {
                                                               new UpItemsFunc
                                                                   {
                                                                       Dir = "tx",
                                                                       Func_Indx = Repeater_UpFunc_Indx.RepUp_3C_II_01a,
                                                                       TimeOut = 10000
                                                                   }
                                                           };
            DownItemFunc[InitTestItems[indx].ItemName] = new DownItemsFunc[]	// 3C-II-01a Transmitter - DUT - Repeater+Receiver - Repeater_1.1Features_Supported=No, Combined-read
                                                           {
                                                               new DownItemsFunc
                                                                   {
                                                                       Dir = "rx",
                                                                       Func_Indx = Repeater_DownFunc_Indx.RepDown_3C_II_01a,
                                                                       OTP = "0"
                                                                   }
                                                           };

            // Key "3C-II-01b" at indx 33.
            UpItemsInter[++indx] = 0;	// i-4. 3C-II-01b Transmitter - DUT - Repeater+Receiver - Repeater_1.1Features_Supported=No, Short-read
            UpItemFunc[InitTestItems[indx].ItemName] = new UpItemsFunc[]	// 3C-II-01b Transmitter - DUT - Repeater+Receiver - Repeater_1.1Features_Supported=No, Short-read
                                                           {
                                                               new UpItemsFunc
                                                                   {
                                                                       Dir = "tx",
                                                                       Func_Indx = Repeater_UpFunc_Indx.RepUp_3C_II_01b,
                                                                       TimeOut = 10000
                                                                   }
                                                           };
            DownItemFunc[InitTestItems[indx].ItemName] = new DownItemsFunc[]	// 3C-II-01b Transmitter - DUT - Repeater+Receiver - Repeater_1.1Features_Supported=No, Short-read
                                                           {
                                                               new DownItemsFunc
                                                                   {
                                                                       Dir = "rx",
                                                                       Func_Indx = Repeater_DownFunc_Indx.RepDown_3C_II_01b,
                                                                       OTP = "0"
                                                                   }
                                                           };

            // Key "3C-II-01c" at indx 34.
            UpItemsInter[++indx] = 0;	// i-5. 3C-II-01c Transmitter - DUT - Repeater+Receiver - Repeater_1.1Features_Supported=Yes, Write Ainfo=No, Combined-read
            UpItemFunc[InitTestItems[indx].ItemName] = new UpItemsFunc[]	// 3C-II-01c Transmitter - DUT - Repeater+Receiver - Repeater_1.1Features_Supported=Yes, Write Ainfo=No, Combined-read
                                                           {
                                                               new UpItemsFunc
                                                                   {
                                                                       Dir = "tx",
                                                                       Func_Indx = Repeater_UpFunc_Indx.RepUp_3C_II_01c,
                                                                       TimeOut = 10000
                                                                   }
                                                           };
            DownItemFunc[InitTestItems[indx].ItemName] = new DownItemsFunc[]	// 3C-II-01c Transmitter - DUT - Repeater+Receiver - Repeater_1.1Features_Supported=Yes, Write Ainfo=No, Combined-read
                                                           {
                                                               new DownItemsFunc
                                                                   {
                                                                       Dir = "rx",
                                                                       Func_Indx = Repeater_DownFunc_Indx.RepDown_3C_II_01c,
                                                                       OTP = "0"
                                                                   }
                                                           };

            // Key "3C-II-01d" at indx 35.
            UpItemsInter[++indx] = 0;	// i-6. 3C-II-01d Transmitter - DUT - Repeater+Receiver - Repeater_1.1Features_Supported=Yes, Write Ainfo=No, Short-read
            UpItemFunc[InitTestItems[indx].ItemName] = new UpItemsFunc[]	// 3C-II-01d Transmitter - DUT - Repeater+Receiver - Repeater_1.1Features_Supported=Yes, Write Ainfo=No, Short-read
                                                           {
                                                               new UpItemsFunc
                                                                   {
                                                                       Dir = "tx",
                                                                       Func_Indx = Repeater_UpFunc_Indx.RepUp_3C_II_01d,
                                                                       TimeOut = 10000
                                                                   }
                                                           };
            DownItemFunc[InitTestItems[indx].ItemName] = new DownItemsFunc[]	// 3C-II-01d Transmitter - DUT - Repeater+Receiver - Repeater_1.1Features_Supported=Yes, Write Ainfo=No, Short-read
                                                           {
                                                               new DownItemsFunc
                                                                   {
                                                                       Dir = "rx",
                                                                       Func_Indx = Repeater_DownFunc_Indx.RepDown_3C_II_01d,
                                                                       OTP = "0"
                                                                   }
                                                           };

            // Key "3C-II-01e" at indx 36.
            UpItemsInter[++indx] = 0;	// i-7. 3C-II-01e Transmitter - DUT - Repeater+Receiver - Repeater_1.1Features_Supported=Yes, Write_Ainfo=Yes, Combined-read
            UpItemFunc[InitTestItems[indx].ItemName] = new UpItemsFunc[]	// 3C-II-01e Transmitter - DUT - Repeater+Receiver - Repeater_1.1Features_Supported=Yes, Write_Ainfo=Yes, Combined-read
                                                           {
                                                               new UpItemsFunc
                                                                   {
                                                                       Dir = "tx",
                                                                       Func_Indx = Repeater_UpFunc_Indx.RepUp_3C_II_01e,
                                                                       TimeOut = 10000
                                                                   }
                                                           };
            DownItemFunc[InitTestItems[indx].ItemName] = new DownItemsFunc[]	// 3C-II-01e Transmitter - DUT - Repeater+Receiver - Repeater_1.1Features_Supported=Yes, Write_Ainfo=Yes, Combined-read
                                                           {
                                                               new DownItemsFunc
                                                                   {
                                                                       Dir = "rx",
                                                                       Func_Indx = Repeater_DownFunc_Indx.RepDown_3C_II_01e,
                                                                       OTP = "0"
                                                                   }
                                                           };

            // Key "3C-II-01f" at indx 37; every 3C-II row after it has IsOutVideo "X".
            UpItemsInter[++indx] = 0;	// i-8. 3C-II-01f Transmitter - DUT - Repeater+Receiver - Repeater_1.1Features_Supported=Yes, Write_Ainfo=Yes, Short-read
            UpItemFunc[InitTestItems[indx].ItemName] = new UpItemsFunc[]	// 3C-II-01f Transmitter - DUT - Repeater+Receiver - Repeater_1.1Features_Supported=Yes, Write_Ainfo=Yes, Short-read
                                                           {
                                                               new UpItemsFunc
                                                                   {
                                                                       Dir = "tx",
                                                                       Func_Indx = Repeater_UpFunc_Indx.RepUp_3C_II_01f,
                                                                       TimeOut = 10000
                                                                   }
                                                           };
            DownItemFunc[InitTestItems[indx].ItemName] = new DownItemsFunc[]	// 3C-II-01f Transmitter - DUT - Repeater+Receiver - Repeater_1.1Features_Supported=Yes, Write_Ainfo=Yes, Short-read
                                                           {
                                                               new DownItemsFunc
                                                                   {
                                                                       Dir = "rx",
                                                                       Func_Indx = Repeater_DownFunc_Indx.RepDown_3C_II_01f,
                                                                       OTP = "0"
                                                                   }
                                                           };

            // 3C-II-02 at indx 38 is a parent row; its children sit at 39 to 41.
            UpItemsInter[++indx] = 0;	// i-9. 3C-II-02 Regular procedure: HDCP_HPD after writing Aksv

            // Key "3C-II-02a" at indx 39.
            UpItemsInter[++indx] = 0;	// i-9_1. 3C-II-02a Regular procedure: HDCP_HPD after writing Aksv - Repeater_CP&EDID_HPD = No, Physical HPD line
            UpItemFunc[InitTestItems[indx].ItemName] = new UpItemsFunc[]	// 3C-II-02a Regular procedure: HDCP_HPD after writing Aksv - Repeater_CP&EDID_HPD = No, Physical HPD line
                                                           {
                                                               new UpItemsFunc
                                                                   {
                                                                       Dir = "tx",
                                                                       Func_Indx = Repeater_UpFunc_Indx.RepUp_3C_II_02a,
                                                                       TimeOut = 10000
                                                                   }
                                                           };
            DownItemFunc[InitTestItems[indx].ItemName] = new DownItemsFunc[]	// 3C-II-02a Regular procedure: HDCP_HPD after writing Aksv - Repeater_CP&EDID_HPD = No, Physical HPD line
                                                           {
                                                               new DownItemsFunc
                                                                   {
                                                                       Dir = "rx",
                                                                       Func_Indx = Repeater_DownFunc_Indx.RepDown_3C_II_02a,
                                                                       OTP = "0"
                                                                   }
                                                           };

            // Key "3C-II-02b" at indx 40.
            UpItemsInter[++indx] = 0;	// i-9_2. 3C-II-02b Regular procedure: HDCP_HPD after writing Aksv - Repeater_CP&EDID_HPD = Yes, Physical HPD line
            UpItemFunc[InitTestItems[indx].ItemName] = new UpItemsFunc[]	// 3C-II-02b Regular procedure: HDCP_HPD after writing Aksv - Repeater_CP&EDID_HPD = Yes, Physical HPD line
                                                           {
                                                               new UpItemsFunc
                                                                   {
                                                                       Dir = "tx",
                                                                       Func_Indx = Repeater_UpFunc_Indx.RepUp_3C_II_02b,
                                                                       TimeOut = 10000
                                                                   }
                                                           };
            DownItemFunc[InitTestItems[indx].ItemName] = new DownItemsFunc[]	// 3C-II-02b Regular procedure: HDCP_HPD after writing Aksv - Repeater_CP&EDID_HPD = Yes, Physical HPD line
                                                           {
                                                               new DownItemsFunc
                                                                   {
                                                                       Dir = "rx",
                                                                       Func_Indx = Repeater_DownFunc_Indx.RepDown_3C_II_02b,
                                                                       OTP = "0"
                                                                   }
                                                           };

            // Key "3C-II-02c" at indx 41.
            UpItemsInter[++indx] = 0;	// i-9_3. 3C-II-02c Regular procedure: HDCP_HPD after writing Aksv - Repeater_CP&EDID_HPD = Yes, CP&EDID HPD signal
            UpItemFunc[InitTestItems[indx].ItemName] = new UpItemsFunc[]	// 3C-II-02c Regular procedure: HDCP_HPD after writing Aksv - Repeater_CP&EDID_HPD = Yes, CP&EDID HPD signal
                                                           {
                                                               new UpItemsFunc
                                                                   {
                                                                       Dir = "tx",
                                                                       Func_Indx = Repeater_UpFunc_Indx.RepUp_3C_II_02c,
                                                                       TimeOut = 10000
                                                                   }
                                                           };
            DownItemFunc[InitTestItems[indx].ItemName] = new DownItemsFunc[]	// 3C-II-02c Regular procedure: HDCP_HPD after writing Aksv - Repeater_CP&EDID_HPD = Yes, CP&EDID HPD signal
                                                           {
                                                               new DownItemsFunc
                                                                   {
                                                                       Dir = "rx",
                                                                       Func_Indx = Repeater_DownFunc_Indx.RepDown_3C_II_02c,
                                                                       OTP = "0"
                                                                   }
                                                           };

            // 3C-II-03 at indx 42 is a parent row; its children sit at 43 to 45.
            UpItemsInter[++indx] = 0;	// i-10. 3C-II-03 Regular procedure: HDCP_HPD after reading R0'

            // Key "3C-II-03a" at indx 43.
            UpItemsInter[++indx] = 0;	// i-10_1. 3C-II-03a Regular procedure: HDCP_HPD after reading R0' - Repeater_CP&EDID_HPD = No, Physical HPD line
            UpItemFunc[InitTestItems[indx].ItemName] = new UpItemsFunc[]	// 3C-II-03a Regular procedure: HDCP_HPD after reading R0' - Repeater_CP&EDID_HPD = No, Physical HPD line
                                                           {
                                                               new UpItemsFunc
                                                                   {
                                                                       Dir = "tx",
                                                                       Func_Indx = Repeater_UpFunc_Indx.RepUp_3C_II_03a,
                                                                       TimeOut = 10000
                                                                   }
                                                           };
            DownItemFunc[InitTestItems[indx].ItemName] = new DownItemsFunc[]	// 3C-II-03a Regular procedure: HDCP_HPD after reading R0' - Repeater_CP&EDID_HPD = No, Physical HPD line
                                                           {
                                                               new DownItemsFunc
                                                                   {
                                                                       Dir = "rx",
                                                                       Func_Indx = Repeater_DownFunc_Indx.RepDown_3C_II_03a,
                                                                       OTP = "0"
                                                                   }
                                                           };

            // Key "3C-II-03b" at indx 44.
            UpItemsInter[++indx] = 0;	// i-10_2. 3C-II-03b Regular procedure: HDCP_HPD after reading R0' - Repeater_CP&EDID_HPD = Yes, Physical HPD line
            UpItemFunc[InitTestItems[indx].ItemName] = new UpItemsFunc[]	// 3C-II-03b Regular procedure: HDCP_HPD after reading R0' - Repeater_CP&EDID_HPD = Yes, Physical HPD line
                                                           {
                                                               new UpItemsFunc
                                                                   {
                                                                       Dir = "tx",
                                                                       Func_Indx = Repeater_UpFunc_Indx.RepUp_3C_II_03b,
                                                                       TimeOut = 10000
                                                                   }
                                                           };
            DownItemFunc[InitTestItems[indx].ItemName] = new DownItemsFunc[]	// 3C-II-03b Regular procedure: HDCP_HPD after reading R0' - Repeater_CP&EDID_HPD = Yes, Physical HPD line
                                                           {
                                                               new DownItemsFunc
                                                                   {
                                                                       Dir = "rx",
                                                                       Func_Indx = Repeater_DownFunc_Indx.RepDown_3C_II_03b,
                                                                       OTP = "0"
                                                                   }
                                                           };

            // Key "3C-II-03c" at indx 45.
            UpItemsInter[++indx] = 0;	// i-10_3. 3C-II-03c Regular procedure: HDCP_HPD after reading R0' - Repeater_CP&EDID_HPD = Yes,CP&EDID HPD signal
            UpItemFunc[InitTestItems[indx].ItemName] = new UpItemsFunc[]	// 3C-II-03c Regular procedure: HDCP_HPD after reading R0' - Repeater_CP&EDID_HPD = Yes,CP&EDID HPD signal
                                                           {
                                                               new UpItemsFunc
                                                                   {
                                                                       Dir = "tx",
                                                                       Func_Indx = Repeater_UpFunc_Indx.RepUp_3C_II_03c,
                                                                       TimeOut = 10000
                                                                   }
                                                           };
            DownItemFunc[InitTestItems[indx].ItemName] = new DownItemsFunc[]	// 3C-II-03c Regular procedure: HDCP_HPD after reading R0' - Repeater_CP&EDID_HPD = Yes,CP&EDID HPD signal
                                                           {
                                                               new DownItemsFunc
                                                                   {
                                                                       Dir = "rx",
                                                                       Func_Indx = Repeater_DownFunc_Indx.RepDown_3C_II_03c,
                                                                       OTP = "0"
                                                                   }
                                                           };

            // 3C-II-04 at indx 46 is a parent row; its children sit at 47 to 49.
            UpItemsInter[++indx] = 0;	// i-11. 3C-II-04 Regular procedure: HDCP_HPD after starting third part of authentication

            // Key "3C-II-04a" at indx 47.
            UpItemsInter[++indx] = 0;	// i-11_1. 3C-II-04a Regular procedure: HDCP_HPD after starting third part of authentication - Repeater_CP&EDID_HPD = No, Physical HPD line
            UpItemFunc[InitTestItems[indx].ItemName] = new UpItemsFunc[]	// 3C-II-04a Regular procedure: HDCP_HPD after starting third part of authentication - Repeater_CP&EDID_HPD = No, Physical HPD line
                                                           {
                                                               new UpItemsFunc
                                                                   {
                                                                       Dir = "tx",
                                                                       Func_Indx = Repeater_UpFunc_Indx.RepUp_3C_II_04a,
                                                                       TimeOut = 10000
                                                                   }
                                                           };
            DownItemFunc[InitTestItems[indx].ItemName] = new DownItemsFunc[]	// 3C-II-04a Regular procedure: HDCP_HPD after starting third part of authentication - Repeater_CP&EDID_HPD = No, Physical HPD line
                                                           {
                                                               new DownItemsFunc
                                                                   {
                                                                       Dir = "rx",
                                                                       Func_Indx = Repeater_DownFunc_Indx.RepDown_3C_II_04a,
                                                                       OTP = "0"
                                                                   }
                                                           };

            // Key "3C-II-04b" at indx 48.
            UpItemsInter[++indx] = 0;	// i-11_2. 3C-II-04b Regular procedure: HDCP_HPD after starting third part of authentication - Repeater_CP&EDID_HPD = Yes,Physical HPD line
            UpItemFunc[InitTestItems[indx].ItemName] = new UpItemsFunc[]	// 3C-II-04b Regular procedure: HDCP_HPD after starting third part of authentication - Repeater_CP&EDID_HPD = Yes,Physical HPD line
                                                           {
                                                               new UpItemsFunc
                                                                   {
                                                                       Dir = "tx",
                                                                       Func_Indx = Repeater_UpFunc_Indx.RepUp_3C_II_04b,
                                                                       TimeOut = 10000
                                                                   }
                                                           };
            DownItemFunc[InitTestItems[indx].ItemName] = new DownItemsFunc[]	// 3C-II-04b Regular procedure: HDCP_HPD after starting third part of authentication - Repeater_CP&EDID_HPD = Yes,Physical HPD line
                                                           {
                                                               new DownItemsFunc
                                                                   {
                                                                       Dir = "rx",
                                                                       Func_Indx = Repeater_DownFunc_Indx.RepDown_3C_II_04b,
                                                                       OTP = "0"
                                                                   }
                                                           };

            // Key "3C-II-04c" at indx 49.
            UpItemsInter[++indx] = 0;	// i-11_3. 3C-II-04c Regular procedure: HDCP_HPD after starting third part of authentication - Repeater_CP&EDID_HPD = Yes, CP&EDID HPD signal
            UpItemFunc[InitTestItems[indx].ItemName] = new UpItemsFunc[]	// 3C-II-04c Regular procedure: HDCP_HPD after starting third part of authentication - Repeater_CP&EDID_HPD = Yes, CP&EDID HPD signal
                                                           {
                                                               new UpItemsFunc
                                                                   {
                                                                       Dir = "tx",
                                                                       Func_Indx = Repeater_UpFunc_Indx.RepUp_3C_II_04c,
                                                                       TimeOut = 10000
                                                                   }
                                                           };
            DownItemFunc[InitTestItems[indx].ItemName] = new DownItemsFunc[]	// 3C-II-04c Regular procedure: HDCP_HPD after starting third part of authentication - Repeater_CP&EDID_HPD = Yes, CP&EDID HPD signal
                                                           {
                                                               new DownItemsFunc
                                                                   {
                                                                       Dir = "rx",
                                                                       Func_Indx = Repeater_DownFunc_Indx.RepDown_3C_II_04c,
                                                                       OTP = "0"
                                                                   }
                                                           };

            // Key "3C-II-05" at indx 50; from here to the end every row is runnable.
            UpItemsInter[++indx] = 0;	// i-12. 3C-II-05 Irregular procedure: (Second Part of  Authentication) Verify V'
            UpItemFunc[InitTestItems[indx].ItemName] = new UpItemsFunc[]	// 3C-II-05 Irregular procedure: (Second Part of  Authentication) Verify V'
                                                           {
                                                               new UpItemsFunc
                                                                   {
                                                                       Dir = "tx",
                                                                       Func_Indx = Repeater_UpFunc_Indx.RepUp_3C_II_05,
                                                                       TimeOut = 10000
                                                                   }
                                                           };
            DownItemFunc[InitTestItems[indx].ItemName] = new DownItemsFunc[]	// 3C-II-05 Irregular procedure: (Second Part of  Authentication) Verify V'
                                                           {
                                                               new DownItemsFunc
                                                                   {
                                                                       Dir = "rx",
                                                                       Func_Indx = Repeater_DownFunc_Indx.RepDown_3C_II_05,
                                                                       OTP = "0"
                                                                   }
                                                           };

            // Key "3C-II-06" at indx 51.
            UpItemsInter[++indx] = 0;	// i-13. 3C-II-06 Irregular procedure: (Second Part of  Authentication) DEVICE_COUNT
            UpItemFunc[InitTestItems[indx].ItemName] = new UpItemsFunc[]	// 3C-II-06 Irregular procedure: (Second Part of  Authentication) DEVICE_COUNT
                                                           {
                                                               new UpItemsFunc
                                                                   {
                                                                       Dir = "tx",
                                                                       Func_Indx = Repeater_UpFunc_Indx.RepUp_3C_II_06,
                                                                       TimeOut = 10000
                                                                   }
                                                           };
            DownItemFunc[InitTestItems[indx].ItemName] = new DownItemsFunc[]	// 3C-II-06 Irregular procedure: (Second Part of  Authentication) DEVICE_COUNT
                                                           {
                                                               new DownItemsFunc
                                                                   {
                                                                       Dir = "rx",
                                                                       Func_Indx = Repeater_DownFunc_Indx.RepDown_3C_II_06,
                                                                       OTP = "0"
                                                                   }
                                                           };

            // Key "3C-II-07" at indx 52.
            UpItemsInter[++indx] = 0;	// i-14. 3C-II-07 Irregular procedure: (Second Part of  Authentication) DEPTH
            UpItemFunc[InitTestItems[indx].ItemName] = new UpItemsFunc[]	// 3C-II-07 Irregular procedure: (Second Part of  Authentication) DEPTH
                                                           {
                                                               new UpItemsFunc
                                                                   {
                                                                       Dir = "tx",
                                                                       Func_Indx = Repeater_UpFunc_Indx.RepUp_3C_II_07,
                                                                       TimeOut = 10000
                                                                   }
                                                           };
            DownItemFunc[InitTestItems[indx].ItemName] = new DownItemsFunc[]	// 3C-II-07 Irregular procedure: (Second Part of  Authentication) DEPTH
                                                           {
                                                               new DownItemsFunc
                                                                   {
                                                                       Dir = "rx",
                                                                       Func_Indx = Repeater_DownFunc_Indx.RepDown_3C_II_07,
                                                                       OTP = "0"
                                                                   }
                                                           };

            // Key "3C-II-08" at indx 53.
            UpItemsInter[++indx] = 0;	// i-15. 3C-II-08 Irregular procedure: (Second Part of  Authentication) MAX_DEVS_EXCEEDED
            UpItemFunc[InitTestItems[indx].ItemName] = new UpItemsFunc[]	// 3C-II-08 Irregular procedure: (Second Part of  Authentication) MAX_DEVS_EXCEEDED
                                                           {
                                                               new UpItemsFunc
                                                                   {
                                                                       Dir = "tx",
                                                                       Func_Indx = Repeater_UpFunc_Indx.RepUp_3C_II_08,
                                                                       TimeOut = 10000
                                                                   }
                                                           };
            DownItemFunc[InitTestItems[indx].ItemName] = new DownItemsFunc[]	// 3C-II-08 Irregular procedure: (Second Part of  Authentication) MAX_DEVS_EXCEEDED
                                                           {
                                                               new DownItemsFunc
                                                                   {
                                                                       Dir = "rx",
                                                                       Func_Indx = Repeater_DownFunc_Indx.RepDown_3C_II_08,
                                                                       OTP = "0"
                                                                   }
                                                           };

            // Key "3C-II-09" at indx 54, the final row of InitTestItems. Together the blocks give
            // 44 keys in each dictionary, and the 11 header and parent rows have none.
            UpItemsInter[++indx] = 0;	// i-16. 3C-II-09 Irregular procedure: (Second Part of Authentication) MAX_CASCADE_EXCEEDED
            UpItemFunc[InitTestItems[indx].ItemName] = new UpItemsFunc[]	// 3C-II-09 Irregular procedure: (Second Part of Authentication) MAX_CASCADE_EXCEEDED
                                                           {
                                                               new UpItemsFunc
                                                                   {
                                                                       Dir = "tx",
                                                                       Func_Indx = Repeater_UpFunc_Indx.RepUp_3C_II_09,
                                                                       TimeOut = 10000
                                                                   }
                                                           };
            DownItemFunc[InitTestItems[indx].ItemName] = new DownItemsFunc[]	// 3C-II-09 Irregular procedure: (Second Part of Authentication) MAX_CASCADE_EXCEEDED
                                                           {
                                                               new DownItemsFunc
                                                                   {
                                                                       Dir = "rx",
                                                                       Func_Indx = Repeater_DownFunc_Indx.RepDown_3C_II_09,
                                                                       OTP = "0"
                                                                   }
                                                           };
        }

        /// <summary>
        /// Register the module's views into the shell.
        /// </summary>
        protected override void InitializeModule()
        {
            // Adds NavigationView to the navigation region only when the stored Permissions value
            // has bit 0x200; without it the module shows no view, matching the empty function
            // tables.
            if ((Permissions & 0x00000200) != 0)
            {
                RegionManager.RegisterViewWithRegion(RegionNames.NavigationRegion,
                    typeof(Views.NavigationView));
            }

        }

        /// <summary>
        /// Registers the types required by this module.
        /// </summary>
        protected override void RegisterViewsAndTypes()
        {
            // Registers HomeView as a navigation target under the same 0x200 test, so the
            // navigation view and its target appear together or not at all.
            if ((Permissions & 0x00000200) != 0)
            {
                Container.RegisterNavigationType(typeof(Views.HomeView));
            }
        }

        /// <summary>
        /// Returns the static array itself, not a copy, so callers that change IsSelected or
        /// TestResult on its elements change what both runners read.
        /// </summary>
        public static TestItems[] GetTestItems()
        {
            return InitTestItems;
        }


        /// <summary>
        /// Keyed by ItemName and filled by the constructor; run_repeater_source treats an item as
        /// runnable only if its name is a key here. The field is public and mutable, so entries can
        /// be replaced between runs.
        /// </summary>
        public static Dictionary<string, UpItemsFunc[]> UpItemFunc =
            new Dictionary<string, UpItemsFunc[]>();
        /// <summary>
        /// Sink-side counterpart keyed the same way; run_repeater_sink both runs and reports only
        /// the items whose name is a key here.
        /// </summary>
        public static Dictionary<string, DownItemsFunc[]> DownItemFunc =
            new Dictionary<string, DownItemsFunc[]>();


        /// <summary>
        /// Stores the per-item trial count used by both runners and by the handshake numbering. The
        /// uint is cast to int, so unless the project enables overflow checking, values above
        /// int.MaxValue become negative and, like 0, run no trials.
        /// </summary>
        public static void Set_Repeat_Times(uint rep_times)
        {
            g_Repeat_Times = (int)rep_times;
        }

        /// <summary>
        /// Base value for the timer argument of ResultChkDialog: the sink passes it times 10 (600
        /// with the default 60) when the trial checks video and the sink had no error, and
        /// unchanged otherwise.
        /// </summary>
        public static void Set_TimerCount(int timercnt)
        {
            g_TimerCount = timercnt;
        }

        /// <summary>
        /// Text that starts the sink's per-trial Begin banner. It is concatenated into a format
        /// string, so a null value adds nothing, but any brace in it is parsed by string.Format as
        /// a format item.
        /// </summary>
        public static void SettingInfo(string settinginfo)
        {
            g_SettingInfo = settinginfo;
        }
        /// <summary>
        /// When false, run_repeater_sink still fills the DataTable and the report object but skips
        /// SaveReport at the end.
        /// </summary>
        public static void SetIsGenerateReport(bool IsGenerateReport)
        {
            g_IsGenerateReport = IsGenerateReport;
        }

        /// <summary>
        /// Two independent cores created when the type is initialized; the runners create a new one
        /// only if the field was set to null. Both runners read SinkTE_core for the company and
        /// model used in folder names, so the sink core's identity also names the source's log
        /// folder.
        /// </summary>
        public static HDCP1xBasic.hdcp1xTE_core SourceTE_core = new hdcp1xTE_core();
        public static HDCP1xBasic.hdcp1xTE_core SinkTE_core = new hdcp1xTE_core();
        /// <summary>
        /// Each runner clears its own flag on entry, right before initializing its core, and sets
        /// it once init succeeds.
        /// </summary>
        public static bool g_SourceTEInitialized = false;
        public static bool g_SinkTEInitialized = false;
        /// <summary>
        /// Sets both flags to one value in a single call; each runner clears its own flag on entry,
        /// so the value stored here is replaced as soon as a runner starts.
        /// </summary>
        public static void SetTEInitialized(bool bTEInitialized)
        {
            g_SinkTEInitialized = bTEInitialized;
            g_SourceTEInitialized = bTEInitialized;
        }

        /// <summary>
        /// Returns the sink core only for the exact, case-sensitive string "sink"; any other value,
        /// including null or "Sink", gets the source core.
        /// </summary>
        public static HDCP1xBasic.hdcp1xTE_core Get_TECore(string dut)
        {
            if (dut == "sink")
            {
                return SinkTE_core;
            }
            else
            {
                return SourceTE_core;
            }
        }

        /// <summary>
        /// Log_Win receives the sink core's output and Log_ExtWin the source core's. Both are typed
        /// object, but the runners cast them to RichTextBox, so any other type throws
        /// InvalidCastException and null throws when its Dispatcher is read.
        /// </summary>
        public static object Log_Win = null;
        public static object Log_ExtWin = null;
        /// <summary>
        /// Stored as object and cast to Button by SetStartButtonStatus; a null value makes that
        /// method return without doing anything.
        /// </summary>
        public static object g_startbutton = null;
        /// <summary>
        /// Null until SetStatusTextBlock is called, and SetStatusText does nothing before that.
        /// </summary>
        private static TextBlock g_StatusTextBlock = null;
        public static void SetStatusTextBlock(TextBlock txtblk)
        {
            g_StatusTextBlock = txtblk;
        }
        /// <summary>
        /// Writes status text from any thread: from a worker thread the assignment is marshalled to
        /// the control's dispatcher, and on the owning thread it is done directly, since WPF
        /// controls may only be changed on the thread that owns them.
        /// </summary>
        public static void SetStatusText(string txt)
        {
            if (g_StatusTextBlock == null)
            {
                return;
            }
            if (Thread.CurrentThread != g_StatusTextBlock.Dispatcher.Thread)
            {
                // Dispatcher.Invoke is synchronous, so the calling runner waits until the text is
                // set before it continues.
                g_StatusTextBlock.Dispatcher.
                        Invoke(System.Windows.Threading.DispatcherPriority.DataBind, new Action(() => g_StatusTextBlock.Text = txt));
            }
            else
            {
                g_StatusTextBlock.Text = txt;
            }
        }

        /// <summary>
        /// Index into InitTestItems of the item that SetControlHandler describes; -1 means none.
        /// SetFocusItem stores it without a range check, so it must stay below
        /// InitTestItems.Length, which is 55, or the lookup there throws.
        /// </summary>
        private static int g_FocusItem = -1;
        public static void SetFocusItem(int itemNum)
        {
            g_FocusItem = itemNum;
        }
        /// <summary>
        /// Must be called with RichTextBox controls before either runner starts: the sink logs to
        /// LogHandler and the source to LogExtHandler, and each control is also passed into
        /// hdcp1xTE_init.
        /// </summary>
        public static void SetLogHandler(object LogHandler, object LogExtHandler)
        {
            Log_Win = LogHandler;
            Log_ExtWin = LogExtHandler;
        }

        public static void SetStartButtonHandler(object StartButton)
        {
            g_startbutton = StartButton;
        }

        /// <summary>
        /// Enables or disables the start button from any thread, in the same way SetStatusText sets
        /// text. run_repeater_sink disables the button before its item loop and re-enables it on
        /// every exit path after that point.
        /// </summary>
        public static void SetStartButtonStatus(bool bEnable)
        {
            if (g_startbutton == null)
            {
                return;
            }
            // The owning thread is read from the button's dispatcher; the cast throws
            // InvalidCastException if the object given to SetStartButtonHandler is not a Button.
            if (Thread.CurrentThread != ((System.Windows.Controls.Button)g_startbutton).Dispatcher.Thread)
            {
                ((System.Windows.Controls.Button)g_startbutton).Dispatcher.
                        Invoke(System.Windows.Threading.DispatcherPriority.DataBind, new Action(() => ((System.Windows.Controls.Button)g_startbutton).IsEnabled = bEnable));
            }
            else
            {
                ((System.Windows.Controls.Button)g_startbutton).IsEnabled = bEnable;
            }
        }

        /// <summary>
        /// Item description control, typed object and cast to RichTextBox wherever it is used.
        /// </summary>
        public static object g_rtfItem = null;
        /// <summary>
        /// Stores the control and appends a header line at once: "Item &lt;3A-01&gt;: Regular
        /// procedure: With HDMI-capable Receiver" when g_FocusItem is 1, or "Repeater Test" when it
        /// is negative. SetFocusItem therefore has to be called first for the header to name an
        /// item, and because the append runs on the caller's thread, the call must come from the
        /// control's UI thread.
        /// </summary>
        public static void SetControlHandler(object rtfItem)
        {
            g_rtfItem = rtfItem;
            if(g_FocusItem >= 0)
                ((System.Windows.Controls.RichTextBox)g_rtfItem).AppendText(string.Format("Item <{0}>: {1}\r\n", 
                    InitTestItems[g_FocusItem].ItemName, InitTestItems[g_FocusItem].ItemDesc));
            else
                ((System.Windows.Controls.RichTextBox)g_rtfItem).AppendText("Repeater Test");
        }

        /// <summary>
        /// Returns the control set by SetControlHandler, or null before that.
        /// </summary>
        public static object GetControlHandler()
        {
            return g_rtfItem;
        }

        /// <summary>
        /// Default of one trial per item.
        /// </summary>
        private static int g_Repeat_Times = 1;
        /// <summary>
        /// Default of 60, which the sink multiplies by 10 for video-checking trials that have no
        /// sink error.
        /// </summary>
        private static int g_TimerCount = 60;
        private static string g_SettingInfo = null;
        /// <summary>
        /// The report, DataSet and DataTable are created on the first sink run and kept for later
        /// runs; each run clears the table's rows, while the report's field list is added only
        /// once.
        /// </summary>
        private static Report report = null;
        private static DataSet dataSet = null;
        private static DataTable dataTable = null;
        /// <summary>
        /// Reports are saved unless SetIsGenerateReport(false) is called.
        /// </summary>
        private static bool g_IsGenerateReport = true;




        /// <summary>
        /// OTP value carried between sink runs: run_repeater_sink starts from it and stores back
        /// the last OTP it parsed. Every OTP string in the tables is "0", so after a run in which
        /// any trial ran it holds 0.
        /// </summary>
        public static uint g_otp = 0; 
        /// <summary>
        /// Static permission mask read from the registry by the constructor; bit 0x200 gates the
        /// function tables, the view and the navigation type.
        /// </summary>
        private static UInt32 Permissions;
        /// <summary>
        /// Three shared paragraphs reused across runs: index 0 sits at the start of each runner's
        /// log, and 1 and 2 alternate per trial. Each starts with an empty Run and gets its colors
        /// in the constructor.
        /// </summary>
        public static Paragraph[] newExternalParagraph = new Paragraph[]
        {
            new Paragraph(new Run("")),
            new Paragraph(new Run("")),
            new Paragraph(new Run(""))
        };

        /// <summary>
        /// Exposes the stored mask, which is 0 if no instance has been constructed or if no HDCP
        /// key existed on first construction.
        /// </summary>
        public static uint GetPermissions()
        {
            return Permissions;
        }


        /// <summary>
        /// Video verdict reported by ResultChkDialog through SetVideoStatus. It starts at E_NoVideo
        /// and is not reset between trials, so a trial whose dialog is not shown is judged against
        /// the value left over from earlier.
        /// </summary>
        private static int g_OutVideoType = (int)_OutVideoTypeEnum.E_NoVideo;
        /// <summary>
        /// Handler for ResultChkDialog.OnVideoCheckEvent; stores the int it receives, which the
        /// sink compares with the expected _OutVideoTypeEnum value.
        /// </summary>
        public static void SetVideoStatus(int VideoType)
        {
            g_OutVideoType = VideoType;
        }
        /// <summary>
        /// Members take implicit values: E_GoodVideoWithHDCP 0, E_VideoSnow 1, E_NoVideo 2,
        /// E_PartVideoMute 3. The sink expects 0 when video checking is on and 2 when it is off,
        /// and any other reported value fails the trial.
        /// </summary>
        private enum _OutVideoTypeEnum
        {
            E_GoodVideoWithHDCP,
            E_VideoSnow,
            E_NoVideo,
            E_PartVideoMute
        };



        //InitTestItems
        public static TestItems[] InitTestItems = new TestItems[]
        {
            /*以下为3A Downstream With Receiver*/
            new TestItems { IsSelected = false, ID=0x101, ItemName = "3A Downstream With Receiver", ItemDesc = "", IsOutVideo = "X", TestResult = "Incomplete" },             //i-1
            new TestItems { IsSelected = false, ID=0x201, ItemName = "3A-01", ItemDesc = "Regular procedure: With HDMI-capable Receiver", IsOutVideo = "O", TestResult = "Incomplete" },         //i-1.1
            new TestItems { IsSelected = false, ID=0x202, ItemName = "3A-02", ItemDesc = "Irregular procedure: (First Part of Authentication) HDCP port access", IsOutVideo = "X", TestResult = "Incomplete" },         //i-1.2
            new TestItems { IsSelected = false, ID=0x203, ItemName = "3A-03", ItemDesc = "Irregular procedure: (First Part of Authentication) Verify Bksv", IsOutVideo = "X", TestResult = "Incomplete" },         //i-1.3
            new TestItems { IsSelected = false, ID=0x204, ItemName = "3A-04", ItemDesc = "Irregular procedure: (First Part of Authentication) Verify R0'", IsOutVideo = "X", TestResult = "Incomplete" },         //i-1.4
            new TestItems { IsSelected = false, ID=0x205, ItemName = "3A-05", ItemDesc = "Regular procedure: With DVI Receiver", IsOutVideo = "O", TestResult = "Incomplete" },         //i-1.5

            /*以下为3B Downstream With Repeater*/
            new TestItems { IsSelected = false, ID=0x102, ItemName = "3B Downstream With Repeater", ItemDesc = "", IsOutVideo = "X", TestResult = "Incomplete" },             //i-2

            new TestItems { IsSelected = false, ID=0x206, ItemName = "3B-01", ItemDesc = "Regular procedure: With Repeater", IsOutVideo = "O", TestResult = "Incomplete" },         //i-2.1
            new TestItems { IsSelected = false, ID=0x301, ItemName = "3B-01a", ItemDesc = "Regular procedure: With Repeater - DEVICE_COUNT!=0", IsOutVideo = "O", TestResult = "Incomplete" },         //i-2.2
            new TestItems { IsSelected = false, ID=0x302, ItemName = "3B-01b", ItemDesc = "Regular procedure: With Repeater - DEVICE_COUNT=0", IsOutVideo = "O", TestResult = "Incomplete" },         //i-2.3
            new TestItems { IsSelected = false, ID=0x207, ItemName = "3B-02", ItemDesc = "Irregular procedure: (Second Part of Authentication) Timeout of KSV list READY", IsOutVideo = "X", TestResult = "Incomplete" },        //i-2.4
            new TestItems { IsSelected = false, ID=0x208, ItemName = "3B-03", ItemDesc = "Irregular procedure: (Second Part of Authentication) Verify V'", IsOutVideo = "X", TestResult = "Incomplete" },         //i-2.5
            new TestItems { IsSelected = false, ID=0x303, ItemName = "3B-03a", ItemDesc = "Irregular procedure: (Second Part of Authentication) Verify V' - DEVICE_COUNT!=0", IsOutVideo = "X", TestResult = "Incomplete" },        //i-2.6
            new TestItems { IsSelected = false, ID=0x304, ItemName = "3B-03b", ItemDesc = "Irregular procedure: (Second Part of Authentication) Verify V' - DEVICE_COUNT=0", IsOutVideo = "X", TestResult = "Incomplete" },        //i-2.7
            new TestItems { IsSelected = false, ID=0x209, ItemName = "3B-04", ItemDesc = "Irregular procedure: (Second Part of Authentication) MAX_DEVS_EXCEEDED", IsOutVideo = "X", TestResult = "Incomplete" },        //i-2.8
            new TestItems { IsSelected = false, ID=0x20A, ItemName = "3B-05", ItemDesc = "Irregular procedure: (Second Part of Authentication) MAX_CASCADE_EXCEEDED", IsOutVideo = "X", TestResult = "Incomplete" },        //i-2.9

            /*以下为3C Upstream*/
            new TestItems { IsSelected = false, ID=0x103, ItemName = "3C Upstream With Transmitter Receiver", ItemDesc = "", IsOutVideo = "X", TestResult = "Incomplete" },             //i-3
            new TestItems { IsSelected = false, ID=0x20B, ItemName = "3C-I-01", ItemDesc = "Regular Procedure - Transmitter-DUT-Receiver", IsOutVideo = "O", TestResult = "Incomplete" },        //i-3.1
            new TestItems { IsSelected = false, ID=0x305, ItemName = "3C-I-01a", ItemDesc = "Regular Procedure - Transmitter-DUT-Receiver - Repeater_1.1Features_Supported=No, Combined-read", IsOutVideo = "O", TestResult = "Incomplete" },    //i-3.1.1
            new TestItems { IsSelected = false, ID=0x306, ItemName = "3C-I-01b", ItemDesc = "Regular Procedure - Transmitter-DUT-Receiver - Repeater_1.1Features_Supported=No, Short-read", IsOutVideo = "O", TestResult = "Incomplete" },    //i-3.1.2
            new TestItems { IsSelected = false, ID=0x307, ItemName = "3C-I-01c", ItemDesc = "Regular Procedure - Transmitter-DUT-Receiver - Repeater_1.1Features_Supported=Yes, Write Ainfo=No, Combined-read", IsOutVideo = "O", TestResult = "Incomplete" },    //i-3.1.3
            new TestItems { IsSelected = false, ID=0x308, ItemName = "3C-I-01d", ItemDesc = "Regular Procedure - Transmitter-DUT-Receiver - Repeater_1.1Features_Supported=Yes, Write Ainfo=No, Short-read", IsOutVideo = "O", TestResult = "Incomplete" },    //i-3.1.4
            new TestItems { IsSelected = false, ID=0x309, ItemName = "3C-I-01e", ItemDesc = "Regular Procedure - Transmitter-DUT-Receiver - Repeater_1.1Features_Supported=Yes, Write Ainfo=Yes, Combined-read", IsOutVideo = "O", TestResult = "Incomplete" },    //i-3.1.5
            new TestItems { IsSelected = false, ID=0x30A, ItemName = "3C-I-01f", ItemDesc = "Regular Procedure - Transmitter-DUT-Receiver - Repeater_1.1Features_Supported=Yes, Write Ainfo=Yes, Short-read", IsOutVideo = "O", TestResult = "Incomplete" },    //i-3.1.6
            new TestItems { IsSelected = false, ID=0x20C, ItemName = "3C-I-02", ItemDesc = "Regular procedure: HDCP_HPD signal caused by user operation", IsOutVideo = "X", TestResult = "Incomplete" },        //i-3.2
            new TestItems { IsSelected = false, ID=0x20D, ItemName = "3C-I-03", ItemDesc = "Irregular procedure: (First Part of Authentication) New Authentication", IsOutVideo = "O", TestResult = "Incomplete" },        //i-3.3
            new TestItems { IsSelected = false, ID=0x20E, ItemName = "3C-I-04", ItemDesc = "Irregular procedure: (Second Part of  Authentication) New Authentication", IsOutVideo = "O", TestResult = "Incomplete" },        //i-3.4
            new TestItems { IsSelected = false, ID=0x20F, ItemName = "3C-I-05", ItemDesc = "Irregular procedure: (Third Part of  Authentication) New Authentication", IsOutVideo = "O", TestResult = "Incomplete" },        //i-3.5
            new TestItems { IsSelected = false, ID=0x210, ItemName = "3C-I-06", ItemDesc = "Irregular procedure: (Second Part of  Authentication) Verify Bksv", IsOutVideo = "X", TestResult = "Incomplete" },        //i-3.6
            new TestItems { IsSelected = false, ID=0x211, ItemName = "3C-I-07", ItemDesc = "Irregular procedure: (Second Part of  Authentication) Verify R0'", IsOutVideo = "X", TestResult = "Incomplete" },        //i-3.7
            /*以下为3C Upstream*/
            new TestItems { IsSelected = false, ID=0x104, ItemName = "3C Upstream With Transmitter Repeater", ItemDesc = "", IsOutVideo = "X", TestResult = "Incomplete" },             //i-4
            new TestItems { IsSelected = false, ID=0x212, ItemName = "3C-II-01", ItemDesc = "Transmitter - DUT - Repeater+Receiver", IsOutVideo = "O", TestResult = "Incomplete" },        //i-4.1
            new TestItems { IsSelected = false, ID=0x30B, ItemName = "3C-II-01a", ItemDesc = "Transmitter - DUT - Repeater+Receiver - Repeater_1.1Features_Supported=No, Combined-read", IsOutVideo = "O", TestResult = "Incomplete" },   //i-4.1.1
            new TestItems { IsSelected = false, ID=0x30C, ItemName = "3C-II-01b", ItemDesc = "Transmitter - DUT - Repeater+Receiver - Repeater_1.1Features_Supported=No, Short-read", IsOutVideo = "O", TestResult = "Incomplete" },   //i-4.1.2
            new TestItems { IsSelected = false, ID=0x30D, ItemName = "3C-II-01c", ItemDesc = "Transmitter - DUT - Repeater+Receiver - Repeater_1.1Features_Supported=Yes, Write Ainfo=No, Combined-read", IsOutVideo = "O", TestResult = "Incomplete" },   //i-4.1.3
            new TestItems { IsSelected = false, ID=0x30E, ItemName = "3C-II-01d", ItemDesc = "Transmitter - DUT - Repeater+Receiver - Repeater_1.1Features_Supported=Yes, Write Ainfo=No, Short-read", IsOutVideo = "O", TestResult = "Incomplete" },   //i-4.1.4
            new TestItems { IsSelected = false, ID=0x30F, ItemName = "3C-II-01e", ItemDesc = "Transmitter - DUT - Repeater+Receiver - Repeater_1.1Features_Supported=Yes, Write_Ainfo=Yes, Combined-read", IsOutVideo = "O", TestResult = "Incomplete" },   //i-4.1.5
            new TestItems { IsSelected = false, ID=0x310, ItemName = "3C-II-01f", ItemDesc = "Transmitter - DUT - Repeater+Receiver - Repeater_1.1Features_Supported=Yes, Write_Ainfo=Yes, Short-read", IsOutVideo = "O", TestResult = "Incomplete" },   //i-4.1.6
            new TestItems { IsSelected = false, ID=0x213, ItemName = "3C-II-02", ItemDesc = "Regular procedure: HDCP_HPD after writing Aksv", IsOutVideo = "X", TestResult = "Incomplete" },        //i-4.2
            new TestItems { IsSelected = false, ID=0x311, ItemName = "3C-II-02a", ItemDesc = "Regular procedure: HDCP_HPD after writing Aksv - Repeater_CP&EDID_HPD = No, Physical HPD line", IsOutVideo = "X", TestResult = "Incomplete" },   //i-4.2.1
            new TestItems { IsSelected = false, ID=0x312, ItemName = "3C-II-02b", ItemDesc = "Regular procedure: HDCP_HPD after writing Aksv - Repeater_CP&EDID_HPD = Yes, Physical HPD line", IsOutVideo = "X", TestResult = "Incomplete" },   //i-4.2.2
            new TestItems { IsSelected = false, ID=0x313, ItemName = "3C-II-02c", ItemDesc = "Regular procedure: HDCP_HPD after writing Aksv - Repeater_CP&EDID_HPD = Yes, CP&EDID HPD signal", IsOutVideo = "X", TestResult = "Incomplete" },   //i-4.2.3
            new TestItems { IsSelected = false, ID=0x214, ItemName = "3C-II-03", ItemDesc = "Regular procedure: HDCP_HPD after reading R0'", IsOutVideo = "X", TestResult = "Incomplete" },        //i-4.3
            new TestItems { IsSelected = false, ID=0x314, ItemName = "3C-II-03a", ItemDesc = "Regular procedure: HDCP_HPD after reading R0' - Repeater_CP&EDID_HPD = No, Physical HPD line", IsOutVideo = "X", TestResult = "Incomplete" },   //i-4.3.1
            new TestItems { IsSelected = false, ID=0x315, ItemName = "3C-II-03b", ItemDesc = "Regular procedure: HDCP_HPD after reading R0' - Repeater_CP&EDID_HPD = Yes, Physical HPD line", IsOutVideo = "X", TestResult = "Incomplete" },   //i-4.3.2
            new TestItems { IsSelected = false, ID=0x316, ItemName = "3C-II-03c", ItemDesc = "Regular procedure: HDCP_HPD after reading R0' - Repeater_CP&EDID_HPD = Yes, CP&EDID HPD signal", IsOutVideo = "X", TestResult = "Incomplete" },   //i-4.3.3
            new TestItems { IsSelected = false, ID=0x215, ItemName = "3C-II-04", ItemDesc = "Regular procedure: HDCP_HPD after starting third part of authentication", IsOutVideo = "X", TestResult = "Incomplete" },        //i-4.4
            new TestItems { IsSelected = false, ID=0x317, ItemName = "3C-II-04a", ItemDesc = "Regular procedure: HDCP_HPD after starting third part of authentication - Repeater_CP&EDID_HPD = No, Physical HPD line", IsOutVideo = "X", TestResult = "Incomplete" },   //i-4.4.1
            new TestItems { IsSelected = false, ID=0x318, ItemName = "3C-II-04b", ItemDesc = "Regular procedure: HDCP_HPD after starting third part of authentication - Repeater_CP&EDID_HPD = Yes, Physical HPD line", IsOutVideo = "X", TestResult = "Incomplete" },   //i-4.4.2
            new TestItems { IsSelected = false, ID=0x319, ItemName = "3C-II-04c", ItemDesc = "Regular procedure: HDCP_HPD after starting third part of authentication - Repeater_CP&EDID_HPD = Yes, CP&EDID HPD signal", IsOutVideo = "X", TestResult = "Incomplete" },   //i-4.4.3
            new TestItems { IsSelected = false, ID=0x216, ItemName = "3C-II-05", ItemDesc = "Irregular procedure: (Second Part of  Authentication) Verify V'", IsOutVideo = "X", TestResult = "Incomplete" },        //i-4.5
            new TestItems { IsSelected = false, ID=0x217, ItemName = "3C-II-06", ItemDesc = "Irregular procedure: (Second Part of  Authentication) DEVICE_COUNT", IsOutVideo = "X", TestResult = "Incomplete" },        //i-4.6
            new TestItems { IsSelected = false, ID=0x218, ItemName = "3C-II-07", ItemDesc = "Irregular procedure: (Second Part of  Authentication) DEPTH", IsOutVideo = "X", TestResult = "Incomplete" },                //i-4.7
            new TestItems { IsSelected = false, ID=0x219, ItemName = "3C-II-08", ItemDesc = "Irregular procedure: (Second Part of  Authentication) MAX_DEVS_EXCEEDED", IsOutVideo = "X", TestResult = "Incomplete" },        //i-4.8
            new TestItems { IsSelected = false, ID=0x21A, ItemName = "3C-II-09", ItemDesc = "Irregular procedure: (Second Part of Authentication) MAX_CASCADE_EXCEEDED", IsOutVideo = "X", TestResult = "Incomplete" },        //i-4.9
        };
        /// <summary>
        /// One byte per InitTestItems row, 55 in all, which the source reads as the pass count for
        /// its inner do-while; the constructor sets every entry to 0, which gives a single pass.
        /// This field must stay declared after InitTestItems, because static field initializers run
        /// in textual order and InitTestItems would otherwise still be null here. InitTestItems IDs
        /// run 0x101 to 0x104 for the headers, 0x2xx for second-level rows and 0x3xx for
        /// third-level rows, and are the keys the report uses.
        /// </summary>
        public static byte[] UpItemsInter = new byte[InitTestItems.Length];

        /// <summary>
        /// Trial numbers for the handshake, computed as item index times g_Repeat_Times plus
        /// iteration; with 2 repeats, item 8 gives trials 16 and 17. The sink posts sinktestitem
        /// before running each trial, and the source spins until that value reaches its own
        /// sourcetestitem. Both are volatile so that each spin re-reads the value the other thread
        /// wrote.
        /// </summary>
        static private volatile int sinktestitem = 65535;
        static private volatile int sourcetestitem = 65535;
        /// <summary>
        /// Cleared to stop the source: by the sink on timeout, on a false dialog result and at the
        /// normal end of a run. The source checks it inside every wait and before each function
        /// call.
        /// </summary>
        private volatile static bool g_SourceContinue = true;
        /// <summary>
        /// The source's result for its latest trial, written when the trial ends and read by the
        /// sink once g_SourceEnd turns true.
        /// </summary>
        private static volatile uint g_SourceError = 0;
        /// <summary>
        /// Set false when the source starts a run and each trial, and true when a trial finishes;
        /// the sink polls it after its own functions are done.
        /// </summary>
        private static volatile bool g_SourceEnd = false;

        /// <summary>
        /// Returns true only when the log or report folder for the sink core's company and model
        /// already exists and the user answers No to overwriting it. Returns false when neither
        /// folder exists or the user answers Yes. With a null SinkTE_core both existence flags stay
        /// false, so the result is false without a prompt.
        /// </summary>
        public static bool CheckExistDirectory()
        {
            string reportpath = "";
            string logpath = "";
            string reportFolderName = "";
            string logFolderName = "";
            bool reportpathExist = false;
            bool logpathExist = false;
            bool bRet = false;

            if (SinkTE_core != null)
            {
                // Builds the same folder suffix as the two runners: company and model joined by an
                // underscore, with each of ? / \ | * < > : and the double quote replaced by an
                // underscore, characters that Windows does not allow in file names. A company
                // "A/B" with model "X:1" gives "A_B_X_1".
                string cmpName = SinkTE_core.GetCompanyName() + "_" + SinkTE_core.GetProductModelNumber();
                cmpName = cmpName.Replace("?", "_");
                cmpName = cmpName.Replace("/", "_");
                cmpName = cmpName.Replace("\\", "_");
                cmpName = cmpName.Replace("|", "_");
                cmpName = cmpName.Replace("*", "_");
                cmpName = cmpName.Replace("<", "_");
                cmpName = cmpName.Replace(">", "_");
                cmpName = cmpName.Replace(":", "_");
                cmpName = cmpName.Replace("\"", "_");

                // Both folders sit directly under the sink core's log path, named with the
                // prefixes Report_ and Log_; these are the report folder run_repeater_sink saves
                // into and the log folder name both runners pass to hdcp1xTE_init.
                reportFolderName = "Report_" + cmpName;
                logFolderName = "Log_" + cmpName;
                logpath = SinkTE_core.GetLogPath() + @"\" + logFolderName;
                logpathExist = Directory.Exists(logpath);
                reportpath = SinkTE_core.GetLogPath() + @"\" + reportFolderName;
                reportpathExist = Directory.Exists(reportpath);
            }

            // Neither folder exists, so there is nothing to overwrite and no prompt.
            if ((logpathExist || reportpathExist) == false)
            {
                bRet = false;
            }
            else
            {
                // The prompt names the log folder when it exists and the report folder otherwise;
                // Yes means go ahead and overwrite, so the method returns false.
                if (MessageBox.Show(string.Format("Overwrite the existing directory({0})?", logpathExist ? logpath : reportpath),
                                    "Warning", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    bRet = false;
                else
                    bRet = true;
            }
            return bRet;

        }

        /// <summary>
        /// 初始化系统及TE
        /// </summary>
        /// <param name="dut">sink/repeater</param>
        public static uint run_repeater_source(string dut, uint special_mode = 0)
        {
            // Runs the source half of each selected test: initializes SourceTE_core, then, for
            // every item with an UpItemFunc entry and for each repeat, waits for the sink to post
            // the same trial number, runs the item's up functions, stores the outcome in
            // g_SourceError and raises g_SourceEnd. Returns 1 when hdcp1xTE_init fails or dut is
            // neither "sink" nor "repeater", init's own code when that is nonzero, 0 when stopped
            // through g_SourceContinue, and otherwise the info value of the last trial it ran.
            g_SourceEnd = false;
            // No sink trial is posted yet in this run: the source waits for the sink's first one.
            sinktestitem = -1;
            // Resets the source log control to the shared banner paragraph. Like the other UI
            // updates here, this happens only off the UI thread, and the synchronous Invoke
            // finishes before initialization writes to the log.
            if (Thread.CurrentThread != ((RichTextBox)Log_ExtWin).Dispatcher.Thread)
            {
                ((RichTextBox)Log_ExtWin).Dispatcher.
                    Invoke(System.Windows.Threading.DispatcherPriority.DataBind, new Action(() =>
                        {
                            ((RichTextBox)Log_ExtWin).Document.Blocks.Clear();
                            ((RichTextBox)Log_ExtWin).Document.Blocks.Add(newExternalParagraph[0]);
                            ((RichTextBox)Log_ExtWin).AppendText("\r\n");
                        }));
            }

            // A new core is created only if some caller set the field to null.
            if (SourceTE_core == null)
                SourceTE_core = new hdcp1xTE_core();

            string cmpName = "";
            string logFolderName = "";
            // The folder name comes from SinkTE_core, not SourceTE_core, so both sides log under
            // the same Log_ folder; the character replacement matches CheckExistDirectory and
            // run_repeater_sink.
            cmpName = SinkTE_core.GetCompanyName() + "_" + SinkTE_core.GetProductModelNumber();
            cmpName = cmpName.Replace("?", "_");
            cmpName = cmpName.Replace("/", "_");
            cmpName = cmpName.Replace("\\", "_");
            cmpName = cmpName.Replace("|", "_");
            cmpName = cmpName.Replace("*", "_");
            cmpName = cmpName.Replace("<", "_");
            cmpName = cmpName.Replace(">", "_");
            cmpName = cmpName.Replace(":", "_");
            cmpName = cmpName.Replace("\"", "_");
            logFolderName = "Log_" + cmpName;

            uint ret = 0;

            //初始化TE
            g_SourceTEInitialized = false;

            // Initializes the core in a fixed order: hdcp1xTE_init with Log_ExtWin and the init
            // log file name, polling off, TE_configure(1), then init(""). Any failure returns
            // before g_SourceContinue is set.
            if (g_SourceTEInitialized == false)
            {
                //1.初始化
                if (SourceTE_core.hdcp1xTE_init("source", Log_ExtWin, null, logFolderName, "RepeaterSourceInitLog.txt") != 0)
                    return 1;

                // Polling is switched off on the source core; the sink runner has no matching
                // call.
                SourceTE_core.polling_off();

                //2.配置TE
                SourceTE_core.TE_configure(1);

                //3. 初始化单机DUT
                ret = SourceTE_core.init("");
                // A nonzero init code is returned unchanged, so callers see that code rather than
                // 1.
                if (ret > 0) return ret;
                g_SourceTEInitialized = true;
            }
            else
            {
                //1.初始化
                if (SourceTE_core.hdcp1xTE_init("source", Log_ExtWin, null, logFolderName, "RepeaterSourceInitLog.txt") != 0)
                    return 1;

                SourceTE_core.print_log("Source TE has been initialized!!\r\n");
            }
            // Lets the source proceed; the sink may clear the flag later to stop it.
            g_SourceContinue = true;

            // Logs this method's name as the first line after initialization.
            SourceTE_core.print_log(string.Format("{0}\r\n", System.Reflection.MethodBase.GetCurrentMethod().Name));

            //run selected tests
            uint info = 0;
            ret = 0;
            // Bit 0x20 of a source return is compared with the item's IsOutVideo flag once the
            // function list is done; see the final-pass check below.
            uint en_encrypt = (0x1 << 5);  //0x20
            // 0x08 is this side's restart code; the sink uses a different value, 1 << 20, under
            // the same name.
            uint err_vside_waiting_limit = (0x1 << 3); //0x08

            // The dut check runs after the core is already initialized, so a wrong value returns 1
            // with the core left set up. The accepted values are "sink" and "repeater".
            if (dut != "sink" && dut != "repeater")
            {
                SourceTE_core.print_log(string.Format("You have to choose between \"source\" or \"repeater\"\r\n"));
                return 1;
            }

            int testiteration;
            int i;
            int funcIndex = 0;

            // testiteration restarts at 0 for each item, while index counts trials across all
            // items and picks the paragraph color by parity.
            testiteration = 0;
            int index = 0; 
            //Iteration Loop, default is 1 time
            for (i = 0; i < InitTestItems.Length; i++)
            {
                // An item runs when IsSelected is true or null and its name has an up function
                // list; header and parent rows never have one.
                if ((InitTestItems[i].IsSelected == true || InitTestItems[i].IsSelected == null) &&
                    UpItemFunc.ContainsKey(InitTestItems[i].ItemName))
                {
                    // Off the UI thread, first waits for the sink to reach this item's first trial
                    // (item index times g_Repeat_Times) and then clears the source log, so the log
                    // is emptied only after the sink has moved to the same item.
                    if (Thread.CurrentThread != ((RichTextBox)Log_ExtWin).Dispatcher.Thread)
                    {
                        sourcetestitem = i * g_Repeat_Times;
                        // Spins without sleeping until the sink posts a number at least this
                        // large; the only other way out is g_SourceContinue turning false, which
                        // returns 0.
                        while (sinktestitem < sourcetestitem)
                        {
                            if (!g_SourceContinue)
                                return 0;
                        }
                        if (!g_SourceContinue)
                            return 0;
                        ((RichTextBox)Log_ExtWin).Dispatcher.
                            Invoke(System.Windows.Threading.DispatcherPriority.DataBind, new Action(() =>
                            {
                                ((RichTextBox)Log_ExtWin).Document.Blocks.Clear();
                            }));
                    }

                    // One trial per repeat, and each trial waits on its own number, so the two
                    // sides stay in step trial by trial.
                    for (testiteration = 0; testiteration < g_Repeat_Times; testiteration++)
                    {
                        // Example: with 3 repeats, item 18 (3C-I-01a) uses trial numbers 54, 55
                        // and 56.
                        sourcetestitem = i * g_Repeat_Times + testiteration;
                        // This wait runs on any thread, unlike the per-item wait above.
                        while (sinktestitem < sourcetestitem)
                        {
                            if (!g_SourceContinue)
                                return 0;
                        }
                        if (!g_SourceContinue)
                            return 0;

                        // Incremented before the Invoke, and Invoke blocks until the lambda has
                        // run, so the lambda reads this trial's value: the first trial of a run
                        // gets paragraph 2 and the second gets paragraph 1.
                        index++;
                        if (Thread.CurrentThread != ((RichTextBox)Log_ExtWin).Dispatcher.Thread)
                        {
                            ((RichTextBox)Log_ExtWin).Dispatcher.
                                Invoke(System.Windows.Threading.DispatcherPriority.DataBind, new Action(() =>
                                {
                                    ((RichTextBox)Log_ExtWin).Document.Blocks.Clear();
                                    if (index % 2 == 0)
                                        ((RichTextBox)Log_ExtWin).Document.Blocks.Add(newExternalParagraph[1]);
                                    else
                                        ((RichTextBox)Log_ExtWin).Document.Blocks.Add(newExternalParagraph[2]);
                                    ((RichTextBox)Log_ExtWin).AppendText("\r\n");
                                }));
                        }

                        // Opens a per-trial log such as Source_3A-01_1.txt; the number in the name
                        // counts repeats from 1.
                        SourceTE_core.createlogfile(string.Format("Source_" + InitTestItems[i].ItemName + "_{0}.txt", testiteration + 1));

                        // g_SourceEnd stays false while the functions run, and the sink keeps
                        // waiting until it turns true.
                        g_SourceEnd = false;
                        SourceTE_core.print_result(string.Format("Test Time:{0} (BetaVersion_2.13)\r\n", System.DateTime.Now));
                        // The Begin banner carries the item name and the 1-based repeat number;
                        // the sink writes a matching banner into its own log.
                        SourceTE_core.print_result(string.Format("\r\n================Test Item({0}) Iteration({1}) Source Side Begin===============\r\n", InitTestItems[i].ItemName, testiteration + 1));
                        info = 0;
                        ret = 0;
                        // info, ret and g_SourceError start at 0 for each trial, so a result from
                        // the previous trial cannot carry into this one.
                        g_SourceError = 0;
                        // Real-time logging is off while the functions run and is switched back on
                        // just before the End banner; the receiver-ID-list check is switched on
                        // and configure_run(0) applied before the first function.
                        SourceTE_core.SetLogRealTime(false);
                        SourceTE_core.set_checkReceiverId_List(true);
                        SourceTE_core.configure_run(0);

                        // Local copy of the item's pass count from UpItemsInter; with the
                        // constructor's 0, the do-while below runs once.
                        int upTestInter = UpItemsInter[i];

                        //其他配置循环
                        do
                        {
                            // Walks the up list in order; the body can set funcIndex back to
                            // restart the list.
                            for (funcIndex = 0; funcIndex < UpItemFunc[InitTestItems[i].ItemName].Length; funcIndex++)
                            {
                                // A stop request between functions writes an abort note, releases
                                // the source core and returns 0, leaving g_SourceError at 0 and
                                // g_SourceEnd false for this trial.
                                if (!g_SourceContinue)
                                {
                                    SourceTE_core.SetLogRealTime(true);
                                    SourceTE_core.print_result("Source Timeout(15s) Abort!!\r\n Not Judge the result!!");
                                    SourceTE_core.release();
                                    return 0;
                                }
                                if (SinkTE_core != null)
                                {
                                    // Before each function the source core receives the sink
                                    // core's current OTP value, so a change made on the sink side
                                    // is seen by the next source step.
                                    SourceTE_core.set_sink_otp(SinkTE_core.get_sink_otp());
                                }

                                // RepUp_MsgBox is handled here rather than by the core: it only
                                // shows a dialog and leaves ret unchanged.
                                if (UpItemFunc[InitTestItems[i].ItemName][funcIndex].Func_Indx == Repeater_UpFunc_Indx.RepUp_MsgBox)
                                {
                                    // On the UI thread the dialog is skipped entirely.
                                    if (Thread.CurrentThread != ((RichTextBox)Log_ExtWin).Dispatcher.Thread)
                                    {
                                        ((RichTextBox)Log_ExtWin).Dispatcher.
                                            Invoke(System.Windows.Threading.DispatcherPriority.DataBind, new Action(() =>
                                            {
                                                // The window is modal and Invoke is synchronous, so
                                                // the source is held until the user closes it, and
                                                // only then does the next step, RepUp_3C_I_02_hpd,
                                                // run.
                                                Modules.Repeater14.Views.MessageBoxWin windlg = new Modules.Repeater14.Views.MessageBoxWin(InitTestItems[i].ItemName,
                                                    "Generate hpd by user after clicking Continue!", 10);
                                                windlg.ShowDialog();
                                            }));
                                    }
                                }
                                else
                                {
                                    // Calls the core with the function number as uint, the entry's
                                    // Dir, the source device from get_dev and the entry's TimeOut;
                                    // ret keeps the result for the checks below.
                                    ret = SourceTE_core.TE_CallRepeaterSourceFunc((uint)UpItemFunc[InitTestItems[i].ItemName][funcIndex].Func_Indx, UpItemFunc[InitTestItems[i].ItemName][funcIndex].Dir,
                                                                       SourceTE_core.get_dev("source"), UpItemFunc[InitTestItems[i].ItemName][funcIndex].TimeOut);
                                }

                                // A nonzero return ends the function list, except for
                                // err_vside_waiting_limit (0x08 on this side). That value restarts
                                // the list at its first function instead of breaking out.
                                if (ret > 0)
                                {
                                    if (ret == err_vside_waiting_limit)
                                    {
                                        // Set to -1 because the for loop's increment runs next, so
                                        // the restart begins at index 0. Only an exact 0x08
                                        // restarts the list; a value such as 0x28 breaks out.
                                        funcIndex = -1;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }

                            }

                            // Pass count logic: a count N above 1 drops by one per pass and the
                            // loop ends once it reaches 1, so N gives N−1 passes, while 0 and 1
                            // each give one pass. Only the pass where the count is 0 or 1 records
                            // a result; earlier passes leave info at 0.
                            if (upTestInter > 1)
                            {
                                upTestInter--;
                            }
                            if (upTestInter == 1 || upTestInter == 0)
                            {
                                // On that final pass, a ret with bit 0x20 on an item whose
                                // IsOutVideo is not "O" is recorded as 0, a source pass. For
                                // example, ret 0x20 on 3A-02 gives info 0, while the same value on
                                // 3A-01 becomes info 0x20, a failure.
                                if ((ret & en_encrypt) != 0 && InitTestItems[i].IsOutVideo != "O")
                                {
                                    info = 0;
                                    break;
                                }
                                // Otherwise the last ret becomes the trial result.
                                info = ret;
                                // After a full run funcIndex equals the list length, and after a
                                // break on the final function it equals Length−1; both leave here.
                                // A break earlier in the list leaves info nonzero, which ends the
                                // loop through the while condition instead.
                                if (funcIndex >= UpItemFunc[InitTestItems[i].ItemName].Length - 1)
                                    break;
                            }

                        } while (upTestInter != 1 && info == 0);

                        // Published before g_SourceEnd, so the sink, which reads it only after
                        // seeing g_SourceEnd true, gets this trial's value.
                        g_SourceError = info;
                        SourceTE_core.SetLogRealTime(true);
                        SourceTE_core.print_result(string.Format("\r\nTest Item({0}) Iteration({1}) Test End\r\n", InitTestItems[i].ItemName, testiteration + 1));
                        // Raised only after the End banner is printed, so the source log for the
                        // trial is complete before the sink starts judging.
                        g_SourceEnd = true;
                    }
                }
            }
                        
            // Only the last trial's info is returned; the results of earlier trials reach the sink
            // through g_SourceError.
            return info;
        }

        /// <summary>
        /// Runs the sink half and owns the reporting. It sets up the DataTable and Report,
        /// initializes SinkTE_core, resets selected items to Incomplete, and runs the repeats of
        /// each item that has a DownItemFunc entry. Each trial posts its number, runs the down
        /// functions, waits for the source, asks the user about video in ResultChkDialog, and
        /// records the verdict. Returns 1 on init failure or when dut is neither "source" nor
        /// "repeater", init's own nonzero code, and 0 otherwise, including after a source timeout
        /// or a false dialog result.
        /// </summary>
        public static uint run_repeater_sink(string dut, uint special_mode = 0)
        {
            // Per-trial report verdict, E_Skipped until the first trial sets it.
            HTMLReportEngine14._Test_Result report_result = HTMLReportEngine14._Test_Result.E_Skipped;

            DataRow dr = null;


            //report content
            Field field = null;
            // Sink-side codes: 1 << 20 (0x100000) marks a trial as Skipped and 1 << 24 (0x1000000)
            // as Not Judged; neither counts as a pass.
            uint err_vside_waiting_limit = (0x1 << 20);
            uint err_impl_limit = (0x1 << 24);

            // The DataTable is added to the DataSet only once; later runs keep the same table and
            // clear its rows, so rows do not pile up across runs.
            if (dataSet == null)
            {
                dataSet = new DataSet();
            }

            if (dataTable == null)
            {
                // Columns ID, Item, Description, Result and TestNum; the rows written later fill
                // exactly these names.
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

            // Fields are added only when the report is first created, and the title and chart
            // settings below are applied again on every run.
            if (report == null)
            {
                // Item, Description and Result become the report's fields; ID and TestNum are not
                // among them.
                report = new Report();
                field = new Field("Item", "Item");
                report.ReportFields.Add(field);
                field = new Field("Description", "Description");
                report.ReportFields.Add(field);
                field = new Field("Result", "Result");
                report.ReportFields.Add(field);
            }
            report.ReportTitle = "HDCP1.x Report(BetaVersion_2.13)";
            report.ReportFont = "Arial";
            report.IncludeChart = true;
            report.ChartTitle = "Test Result Statistic";
            // Result is set as the chart's change-on field and TestNum as its value field, and
            // every row later puts 1 in TestNum.
            report.ChartChangeOnField = "Result";
            report.ChartValueField = "TestNum";
            report.ChartLabelHeader = "Status";
            report.ReportSource = dataSet;

            // Resets the sink log to the banner paragraph before initialization writes to it.
            if (Thread.CurrentThread != ((RichTextBox)Log_Win).Dispatcher.Thread)
            {
                ((RichTextBox)Log_Win).Dispatcher.
                    Invoke(System.Windows.Threading.DispatcherPriority.DataBind, new Action(() =>
                    {
                        ((RichTextBox)Log_Win).Document.Blocks.Clear();
                        ((RichTextBox)Log_Win).Document.Blocks.Add(newExternalParagraph[0]);
                        ((RichTextBox)Log_Win).AppendText("\r\n");
                    }));
            }

            // A new core is created only if the field was set to null.
            if (SinkTE_core == null)
                SinkTE_core = new hdcp1xTE_core();

            string cmpName = "";
            string reportFolderName = "";
            string logFolderName = "";
            // Same company_model suffix as CheckExistDirectory and the source runner; it names
            // both the report folder and the shared log folder.
            cmpName = SinkTE_core.GetCompanyName() + "_" + SinkTE_core.GetProductModelNumber();
            cmpName = cmpName.Replace("?", "_");
            cmpName = cmpName.Replace("/", "_");
            cmpName = cmpName.Replace("\\", "_");
            cmpName = cmpName.Replace("|", "_");
            cmpName = cmpName.Replace("*", "_");
            cmpName = cmpName.Replace("<", "_");
            cmpName = cmpName.Replace(">", "_");
            cmpName = cmpName.Replace(":", "_");
            cmpName = cmpName.Replace("\"", "_");

            // reportFolderName is used only by SaveReport at the end; logFolderName goes to
            // hdcp1xTE_init and into the trial log paths.
            reportFolderName = "Report_" + cmpName;
            logFolderName = "Log_" + cmpName;

            UInt32 error;

            error = 0;

            //TE初始化
            g_SinkTEInitialized = false;
            // Initializes in the same order as the source, hdcp1xTE_init with Log_Win,
            // TE_configure(1) and then init(""), but without a polling_off call.
            if (g_SinkTEInitialized == false)
            {
                //1.初始化
                if (SinkTE_core.hdcp1xTE_init("sink", Log_Win, null, logFolderName, "RepeaterSinkInitLog.txt") != 0)
                    return 1;

                //2.配置TE
                SinkTE_core.TE_configure(1);

                //3. 初始化单机DUT
                error = SinkTE_core.init("");

                // A nonzero init code is returned as it is; the start button and status text are
                // still untouched, since they are changed only further down.
                if (error > 0) return error;
                g_SinkTEInitialized = true;
            }
            else
            {
                //1.初始化
                if (SinkTE_core.hdcp1xTE_init("sink", Log_Win, null, logFolderName, "RepeaterSinkInitLog.txt") != 0)
                    return 1;

                SinkTE_core.print_log("Sink TE has been initialized!!\r\n");
            }

            SinkTE_core.print_log(string.Format("{0}\r\n", System.Reflection.MethodBase.GetCurrentMethod().Name));

            //5. 运行选中的测试项(i)
            uint otp = g_otp;

            // Checked after initialization; the accepted values are "source" and "repeater".
            if (dut != "source" && dut != "repeater")
            {
                SinkTE_core.print_log(string.Format("You have to choose between \"sink\" or \"repeater\"\r\n"));
                return 1;
            }

            int ii;
            int i;
            // First pass over all rows: every selected item is set back to Incomplete and
            // SetResult(ii, null, false) is called for it, so the failure-keeping TestResult rule
            // below starts fresh for the run.
            for (ii = 0; ii < InitTestItems.Length; ii++)
            {
                if (InitTestItems[ii].IsSelected == true)
                {
                    Modules.Repeater14.Views.NavigationView.SetResult(ii, null, false);
                    InitTestItems[ii].TestResult = "Incomplete";
                }
            }

            // From here on, every exit path re-enables the start button.
            SetStartButtonStatus(false);
            
            //Iteration Loop, default is 1 time
            int testiteration = 0, index = 0;
            int funcIndex;
            // Counts 100 ms sleeps while the sink waits for the source.
            int downTestInter = 0;
            int numDownFunc;
            HTMLReportEngine14._Test_Result stat = HTMLReportEngine14._Test_Result.E_Skipped;
            // Expected video type for the current trial, chosen after the down functions run.
            int defaultVideoType = 0;
            // Rows without a DownItemFunc entry, the headers and parents, get neither a trial nor
            // a report row.
            for (i = 0; i < InitTestItems.Length; i++)
            {
                if (DownItemFunc.ContainsKey(InitTestItems[i].ItemName))
                {
                    // Unlike the source, only IsSelected == true runs here; null does not.
                    if (InitTestItems[i].IsSelected == true)
                    {
                        // Registers the item in the report under its ID before any trial of it is
                        // added.
                        report.AddTestItem(InitTestItems[i].ID, InitTestItems[i].ItemName, InitTestItems[i].ItemDesc, 20);
                        // Status text per item; "All tests are finished" follows only on an exit
                        // path.
                        SetStatusText(InitTestItems[i].ItemName + " test is running");

                        // Clears the sink log once per item; per-trial clearing follows inside the
                        // loop.
                        if (Thread.CurrentThread != ((RichTextBox)Log_Win).Dispatcher.Thread)
                        {
                            ((RichTextBox)Log_Win).Dispatcher.
                                Invoke(System.Windows.Threading.DispatcherPriority.DataBind, new Action(() =>
                                {
                                    ((RichTextBox)Log_Win).Document.Blocks.Clear();
                                }));
                        }

                        // Each repeat is a full trial on both sides, with its own logs, dialog and
                        // report trial.
                        for (testiteration = 0; testiteration < g_Repeat_Times; testiteration++)
                        {
                            // Counts trials across all items; as on the source side, the first
                            // trial of a run gets paragraph 2 and the next gets paragraph 1.
                            index++;
                            if (Thread.CurrentThread != ((RichTextBox)Log_Win).Dispatcher.Thread)
                            {
                                ((RichTextBox)Log_Win).Dispatcher.
                                    Invoke(System.Windows.Threading.DispatcherPriority.DataBind, new Action(() =>
                                    {
                                        ((RichTextBox)Log_Win).Document.Blocks.Clear();
                                        // Forces a full garbage collection and waits for pending
                                        // finalizers on the UI thread before the trial's log is
                                        // set up.
                                        GC.Collect();
                                        GC.WaitForPendingFinalizers();
                                        if (index % 2 == 0)
                                            ((RichTextBox)Log_Win).Document.Blocks.Add(newExternalParagraph[1]);
                                        else
                                            ((RichTextBox)Log_Win).Document.Blocks.Add(newExternalParagraph[2]);
                                        ((RichTextBox)Log_Win).AppendText("\r\n");
                                    }));
                            }
                            // stat is E_Skipped at the start of each trial; after the repeats it
                            // is set from TestResult, and Skipped or Not Judged leave it at
                            // E_Skipped.
                            stat = HTMLReportEngine14._Test_Result.E_Skipped;

                            // Per-trial log such as Sink_3B-01a_2.txt for the second repeat.
                            SinkTE_core.createlogfile(string.Format("Sink_" + InitTestItems[i].ItemName + "_{0}.txt", testiteration + 1));

                            // Posting the trial number releases the source for this trial; it is
                            // written before the sink's own functions run, so both sides work on
                            // the trial at the same time.
                            sinktestitem = i * g_Repeat_Times + testiteration;
                            SinkTE_core.print_result(string.Format("Test Time:{0} (BetaVersion_2.13)\r\n", System.DateTime.Now));
                            // The sink's Begin banner starts with g_SettingInfo, so the run
                            // settings appear at the top of each sink trial log.
                            SinkTE_core.print_result(string.Format(g_SettingInfo + "\r\n================Test Item({0}) Iteration({1}) Sink Side Begin===============\r\n", InitTestItems[i].ItemName, testiteration + 1));

                            error = 0;
                            // Real-time logging stays on while the down functions run and is
                            // switched off while the sink waits for the source.
                            SinkTE_core.SetLogRealTime(true);

                            // Video checking follows the item's IsOutVideo flag; the verdict code
                            // below reads it back through GetCheckingVideo.
                            SinkTE_core.SetCheckingVideo(InitTestItems[i].IsOutVideo == "O"?true:false);

                            // Read per trial; every down list in the table has exactly one
                            // function.
                            numDownFunc = DownItemFunc[InitTestItems[i].ItemName].Length;

                            for (funcIndex = 0; funcIndex < numDownFunc; funcIndex++)
                            {
                                // OTP strings are parsed as hexadecimal, so "0" gives 0 and "1A"
                                // would give 26; the last value parsed is what g_otp receives at
                                // the end.
                                otp = Convert.ToUInt32(DownItemFunc[InitTestItems[i].ItemName][funcIndex].OTP,16);
                                // Each function gets its number, an empty direction string, the
                                // OTP and the constant 1.
                                error = SinkTE_core.TE_CallRepeaterSinkFunc((uint)DownItemFunc[InitTestItems[i].ItemName][funcIndex].Func_Indx, "",
                                    otp, 1);
                                // The first nonzero return ends the list; unlike the source,
                                // nothing restarts it.
                                if (error > 0)
                                {
                                    break;
                                }
                            }

                            if (error > 0)
                            {
                                // After a failure the sink calls reset_side_rx_cr with the same
                                // OTP; its return value is not kept, so error still holds the
                                // failing code.
                                SinkTE_core.TE_CallRepeaterSinkFunc((uint)Repeater_DownFunc_Indx.reset_side_rx_cr, "", otp, 1);
                            }

                            SinkTE_core.SetLogRealTime(false);
                            SinkTE_core.print_result("\r\n");

                            // Waits for the source in 100 ms sleeps and gives up after 500 of
                            // them, about 50 seconds of sleeping in total.
                            downTestInter = 0;
                            while (!g_SourceEnd)
                            {
                                Thread.Sleep(100);
                                downTestInter++;
                                if (downTestInter < 500)
                                    continue;
                                // On timeout the source is told to stop, only the sink core is
                                // released, the start button is re-enabled, and the run returns 0
                                // without adding this item's DataTable row or saving the report.
                                g_SourceContinue = false;
                                SinkTE_core.print_result("Source side not finished in 15s!!\r\n");
                                SinkTE_core.print_result("Sink side return back, Not Judge!!\r\nPlease check the source side output!!\r\n");
                                downTestInter = 0;
                                //Don't release source TE for source side not finished!!
                                SinkTE_core.release();
                                SetStartButtonStatus(true);
                                SetStatusText("All tests are finished");
                                return 0;
                            }

                            // First verdict, made before the user dialog. Skipped trials leave the
                            // navigation view unchanged, Not Judged is set with the third argument
                            // true, and any sink or source error fails the item. With no errors
                            // the item passes at once only if video checking is off; a
                            // video-checking item without errors gets no result until the dialog
                            // below.
                            if (error != err_vside_waiting_limit)
                            {
                                if (error == err_impl_limit)
                                {
                                    Modules.Repeater14.Views.NavigationView.SetResult(i, false, true);
                                }
                                else if (error != 0 || g_SourceError != 0)
                                {
                                    Modules.Repeater14.Views.NavigationView.SetResult(i, false, false);
                                }
                                else if (SinkTE_core.GetCheckingVideo() == false)
                                {
                                    Modules.Repeater14.Views.NavigationView.SetResult(i, true, false);
                                }
                            }
       
                            // Expected video type: E_GoodVideoWithHDCP (0) when video was checked,
                            // E_NoVideo (2) otherwise.
                            defaultVideoType = SinkTE_core.GetCheckingVideo()?(int)_OutVideoTypeEnum.E_GoodVideoWithHDCP:
                                (int)_OutVideoTypeEnum.E_NoVideo;

                            // Stays true when the dialog is not shown, which is the case when this
                            // code runs on the UI thread, so the run then carries on.
                            bool? dlgresult = true;
                            if (Thread.CurrentThread != ((RichTextBox)Log_Win).Dispatcher.Thread)
                            {
                                ((RichTextBox)Log_Win).Dispatcher.
                                        Invoke(System.Windows.Threading.DispatcherPriority.DataBind, new Action(() =>
                                                {
                                                    // res is 1 only for a video-checking trial with no
                                                    // errors on either side, and it decides the dialog's
                                                    // first argument.
                                                    int res = 0; 
                                                    if (SinkTE_core.GetCheckingVideo() && error == 0 && g_SourceError == 0)
                                                        res = 1;

                                                    // The timer argument is g_TimerCount times 10 when
                                                    // video is checked and the sink had no error, and
                                                    // g_TimerCount otherwise: 600 against 60 with the
                                                    // default.
                                                    Modules.Transmitter14.Views.ResultChkDialog resdlg =
                                                            new Modules.Transmitter14.Views.ResultChkDialog(res == 1?true:false, 
                                                        InitTestItems[i].ItemName, 
                                                        (SinkTE_core.GetCheckingVideo() && error == 0) ? g_TimerCount*10 : g_TimerCount,
                                                        defaultVideoType);

                                                    // The dialog reports the user's video verdict
                                                    // through SetVideoStatus, which updates
                                                    // g_OutVideoType before the second verdict reads it;
                                                    // each new dialog instance gets its own handler.
                                                    resdlg.OnVideoCheckEvent += new Modules.Transmitter14.Views.ResultChkDialog.VideoCheckEvent(SetVideoStatus);
                                                    dlgresult = resdlg.ShowDialog();
                                                }));
                            }

                            // Second verdict, which replaces the first: errors decide as before,
                            // and a reported video type that differs from the expected one now
                            // fails as well. Example: a 3A-01 trial with no errors where the user
                            // reports E_VideoSnow (1) against the expected 0 fails.
                            if (error != err_vside_waiting_limit)
                            {
                                if (error == err_impl_limit)
                                {
                                    Modules.Repeater14.Views.NavigationView.SetResult(i, false, true);
                                }
                                else if (error != 0 || g_SourceError != 0 || (g_OutVideoType != defaultVideoType))
                                {
                                    Modules.Repeater14.Views.NavigationView.SetResult(i, false, false);
                                }
                                else
                                {
                                    Modules.Repeater14.Views.NavigationView.SetResult(i, true, false);
                                }
                            }

                            SinkTE_core.SetLogRealTime(true);
                            // Points the reader to the source log when only the source reported an
                            // error, other than a value equal to the sink's 1 << 20 code.
                            if (g_SourceError != 0 && (g_SourceError != err_vside_waiting_limit) && error == 0)
                            {
                                SinkTE_core.print_result("Check TE source side log to get error info.\r\n");
                            }
                            // Log verdict text, checked in this order: Passed, Video Output Wrong,
                            // Skipped, Not Judged, Failed, chosen from the two error codes and the
                            // video match.
                            SinkTE_core.print_result(string.Format("\r\n================Test Item({0}) Iteration({1}) {2}===============\r\n",
                                                        InitTestItems[i].ItemName, testiteration + 1,
                                                        (error == 0 && g_SourceError == 0) ? (((g_OutVideoType == defaultVideoType))?"Passed":"Video Output Wrong") : ((error == err_vside_waiting_limit) ? "Skipped" : ((error == err_impl_limit) ? "Not Judged" : "Failed"))));

                            if (SourceTE_core != null)
                            {
                                // From the sink thread, calls vpg_disable(0, 1) on the source core
                                // and writes the same verdict into the source log.
                                SourceTE_core.vpg_disable(0, 1);
                                SourceTE_core.print_result(string.Format("\r\n================Test Item({0}) Iteration({1}) {2}===============\r\n",
                                                        InitTestItems[i].ItemName, testiteration + 1,
                                                        (error == 0 && g_SourceError == 0) ? (((g_OutVideoType == defaultVideoType))?"Passed":"Video Output Wrong") : ((error == err_vside_waiting_limit) ? "Skipped" : ((error == err_impl_limit) ? "Not Judged" : "Failed"))));
                            }

                            // The report verdict has three outcomes: Passed when both errors are 0
                            // and the video matches, Skipped for the sink's 1 << 20 code, and
                            // Failed for everything else, Not Judged included.
                            report_result = (error == 0 && g_SourceError == 0) ? ((g_OutVideoType == defaultVideoType)?HTMLReportEngine14._Test_Result.E_Passed:HTMLReportEngine14._Test_Result.E_Failed) : ((error == err_vside_waiting_limit) ? HTMLReportEngine14._Test_Result.E_Skipped : HTMLReportEngine14._Test_Result.E_Failed);
                            if (SourceTE_core != null)
                            {
                                // Adds the trial with two log file paths, each built from its
                                // core's log path, the shared Log_ folder and that core's current
                                // log file name.
                                report.AddTestTrial(InitTestItems[i].ID, report_result,
                                    SinkTE_core.GetLogPath() + @"\" + logFolderName + @"\" + SinkTE_core.GetLogFileName(),
                                    SourceTE_core.GetLogPath() + @"\" + logFolderName + @"\" + SourceTE_core.GetLogFileName());
                            }

                            // TestResult keeps a failure: once any repeat sets Failed, later
                            // repeats cannot change it. Otherwise the latest repeat wins, so three
                            // repeats that give Passed, Skipped, Passed leave the item Passed.
                            InitTestItems[i].TestResult = 
                                    InitTestItems[i].TestResult == "Failed"?InitTestItems[i].TestResult:
                                        ((error == 0 && g_SourceError == 0) ? ((g_OutVideoType == defaultVideoType)?"Passed":"Failed") : ((error == err_vside_waiting_limit) ? "Skipped" : ((error == err_impl_limit) ? "Not Judged" : "Failed")));
                            
                            // A false dialog result stops the whole run: this trial's verdict
                            // becomes the item's total, the source is told to stop, the sink core
                            // is released, and the method returns 0 without adding this item's
                            // DataTable row or saving the report.
                            if (dlgresult == false)
                            {
                                // Sets the item's total to this trial's report verdict rather than
                                // the value derived from TestResult further down.
                                report.SetTotalResult(InitTestItems[i].ID, report_result);//just for information the latest test report
                                g_SourceContinue = false;
                                SinkTE_core.release();
                                SetStatusText("All tests are finished");
                                SetStartButtonStatus(true);
                                return 0;
                            }

                            
                            // Lets the source proceed again before the next trial, undoing an
                            // earlier stop request.
                            g_SourceContinue = true;
                        }

                        // One row per runnable selected item, holding TestResult after all
                        // repeats; TestNum is always 1.
                        dr = dataTable.NewRow();
                        dr["ID"] = InitTestItems[i].ID;
                        dr["Item"] = InitTestItems[i].ItemName;
                        dr["Description"] = InitTestItems[i].ItemDesc;
                        dr["Result"] = InitTestItems[i].TestResult;
                        dr["TestNum"] = 1;
                        dataTable.Rows.Add(dr);

                        // Maps the final TestResult to the item's total: Passed, Failed and
                        // Warning map directly, and anything else keeps E_Skipped.
                        if (InitTestItems[i].TestResult == "Passed")
                            stat = HTMLReportEngine14._Test_Result.E_Passed;
                        else if (InitTestItems[i].TestResult == "Failed")
                            stat = HTMLReportEngine14._Test_Result.E_Failed;
                        else if (InitTestItems[i].TestResult == "Warning")
                            stat = HTMLReportEngine14._Test_Result.E_Warning;

                        report.SetTotalResult(InitTestItems[i].ID, stat);
                        SetStatusText(InitTestItems[i].ItemName + " test is finished");
                    }
                    else
                    {
                        // Runnable but unselected items still get a row with whatever TestResult
                        // they already hold, Incomplete by default.
                        dr = dataTable.NewRow();
                        dr["ID"] = InitTestItems[i].ID;
                        dr["Item"] = InitTestItems[i].ItemName;
                        dr["Description"] = InitTestItems[i].ItemDesc;
                        dr["Result"] = InitTestItems[i].TestResult;
                        dr["TestNum"] = 1;
                        dataTable.Rows.Add(dr);
                    }

                }
            }

            

            // Normal end: the source is told to stop and both cores are released before the report
            // is written.
            if (SourceTE_core != null)
            {
                g_SourceContinue = false;
                SourceTE_core.release();
            }
            SinkTE_core.release();

            // Saves HDCP1x_Report.html into the Report_ folder under the sink core's log path, the
            // folder that CheckExistDirectory checks, and only when g_IsGenerateReport is set.
            if (g_IsGenerateReport) report.SaveReport(SinkTE_core, SinkTE_core.GetLogPath() + @"\" + reportFolderName, "HDCP1x_Report.html");

            // Keeps the last OTP parsed during this run for the next run; if no down function ran,
            // g_otp is left unchanged.
            g_otp = otp;
            SetStatusText("All tests are finished");
            SetStartButtonStatus(true);
            return 0;
        }



    }
}
