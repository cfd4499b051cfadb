/*
 * Registers a receiver-test module and runs HDCP 2.x receiver test items through one shared
 * hdcp2xTE_core instance. The constructor reads a permission mask from the current user's
 * registry. Only when bit 0x80000 is set does it color the log paragraphs, fill ItemFunc with step
 * sequences for each item, and let the module register its views. Views and dialogs push settings
 * into static fields through the Set methods and then call run_source. run_source brings up the
 * test equipment, plays each selected item's steps for the set number of repetitions, asks the
 * operator to confirm video output, and records results in NavigationView, a DataTable and an HTML
 * report.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Prism.Regions;
using Infrastructure;
using Microsoft.Win32;
using Infrastructure.Extensions;
using HTMLReportEngine;
using System.Data;
using Modules.Receiver.Views;
using Modules.Transmitter14;
using ResultChkDialog = Modules.Transmitter.Views.ResultChkDialog;
using HDCP2xBasic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Threading;
using System.Windows.Documents;

namespace Modules.Receiver
{
    /// <summary>
    /// The instance only checks permissions and builds the tables. Everything that run_source and
    /// the views use is static, so a second instance rewrites the same ItemFunc entries and the
    /// same Permissions value.
    /// </summary>
    public class ReceiverModule : ModuleBase
    {
        /// <summary>
        /// Reads Permissions and returns early when bit 0x80000 is clear; otherwise it builds the
        /// step tables. run_source passes each table entry in turn to TE_CallSourceFunc and stops
        /// at the first nonzero return, so entry order is the order in which messages are waited
        /// for, read, forwarded or checked.
        /// </summary>
        public ReceiverModule(IUnityContainer container, IRegionManager regionManager)
            :
            base(container, regionManager)
        {
            // When the HDCP subkey is absent, Permissions keeps its earlier value (0 on first
            // load), and every test of bit 0x80000 then fails.
            RegistryKey RootKey = Registry.CurrentUser;
            RegistryKey swKey = RootKey.OpenSubKey(@"SOFTWARE", RegistryKeyPermissionCheck.ReadWriteSubTree);
            RegistryKey hdcpKey = swKey.OpenSubKey(@"HDCP", true);
            if (hdcpKey != null)
                Permissions = Convert.ToUInt32(hdcpKey.GetValue("Permissions", ""));
            RootKey.Close();

            // Without this bit, no table below is filled and the paragraphs keep their default
            // brushes. InitializeModule and RegisterViewsAndTypes then register nothing, and
            // run_source finds no ItemFunc entry for any item.
            if ((Permissions & 0x80000u) == 0)
                return;

            // Brushes for the three log paragraphs. Index 0 heads a run; indices 1 and 2 alternate
            // between repetitions in run_source.
            newExternalParagraph[0].Foreground = Brushes.Black;
            newExternalParagraph[0].Background = Brushes.LightGray;
            newExternalParagraph[1].Foreground = Brushes.Black;
            newExternalParagraph[1].Background = Brushes.LightSkyBlue;
            newExternalParagraph[2].Foreground = Brushes.Black;
            newExternalParagraph[2].Background = Brushes.LightSeaGreen;
            // Uses indexer assignment rather than Add, so rebuilding the module replaces entries
            // instead of throwing on duplicate keys. This key and the next match no name in
            // InitTestItems, so run_source never selects them. They hold the plain no-stored and
            // stored exchanges that the numbered items build on.
            ItemFunc["source_normal_noStored"] = new ItemsFunc[] { new ItemsFunc() {Dir = "rx", Func_Indx = FuncList_Indx.WAIT_AKEINIT_RX, TimeOut = 10000},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.READ_AKEINIT_RX, TimeOut = 0 },
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKEINIT_TX, TimeOut = 0 },
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_AKESENDCERT_RX, TimeOut = 10000 },
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKESENDCERT_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_AKENOSTOREDKM_RX, TimeOut = 1000},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.READ_AKENOSTOREDKM_RX, TimeOut = 200},
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKENOSTOREDKM_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_LC_INIT_RX, TimeOut = 20},
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_LC_INIT_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_SKE_SEND_EKS_RX, TimeOut = 0}
            };
            // Same exchange as the no-stored table, with three differences: the certificate goes
            // out through FORWARD_AKESENDCERT_STORED_TX, there is no READ_AKENOSTOREDKM_RX step,
            // and the km wait is 200 instead of 1000.
            ItemFunc["source_normal_Stored"] = new ItemsFunc[] { new ItemsFunc() {Dir = "rx", Func_Indx = FuncList_Indx.WAIT_AKEINIT_RX, TimeOut = 10000},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.READ_AKEINIT_RX, TimeOut = 0 },
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKEINIT_TX, TimeOut = 0 },
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_AKESENDCERT_RX, TimeOut = 10000 },
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKESENDCERT_STORED_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_AKENOSTOREDKM_RX, TimeOut = 200},
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKENOSTOREDKM_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_LC_INIT_RX, TimeOut = 20},
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_LC_INIT_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_SKE_SEND_EKS_RX, TimeOut = 0}
            };
            // Keys come from positions in InitTestItems, so reordering that array moves these
            // sequences to other items; index 2 is 2C-01T1. Compared with the plain no-stored
            // table, the AKE_Init read waits 10000. Two extra forwards, one changing rtx/rrx and
            // one changing upstream flags, precede the normal forward.
            // CHECK_2xEncrypted_ID_NOT_EQUAL_RRX runs once the certificate has arrived.
            ItemFunc[InitTestItems[2].ItemName] = new ItemsFunc[] { new ItemsFunc() {Dir = "rx", Func_Indx = FuncList_Indx.WAIT_AKEINIT_RX, TimeOut = 10000},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.READ_AKEINIT_RX, TimeOut = 10000 },
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKEINIT_WITH_CHANGING_RTX_RRX, TimeOut = 0 },
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKEINIT_WITH_CHANGING_UPSTREAM_FLAGS, TimeOut = 0 },
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKEINIT_TX, TimeOut = 0 },
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_AKESENDCERT_RX, TimeOut = 10000 },
                    new ItemsFunc() { Dir = "check", Func_Indx = FuncList_Indx.CHECK_2xEncrypted_ID_NOT_EQUAL_RRX, TimeOut = 0 },
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKESENDCERT_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_AKENOSTOREDKM_RX, TimeOut = 1000},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.READ_AKENOSTOREDKM_RX, TimeOut = 200},
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKENOSTOREDKM_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_LC_INIT_RX, TimeOut = 20},
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_LC_INIT_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_SKE_SEND_EKS_RX, TimeOut = 0}
            };
            // Index 3 (2C-01T2) runs the 2C-01T1 sequence up to FORWARD_LC_INIT_TX. It then
            // forwards a second AKE_Init, waits for the certificate and checks it. It finishes on
            // the stored-km path, using FORWARD_AKESENDCERT_STORED_TX with no
            // READ_AKENOSTOREDKM_RX, and ends at WAIT_SKE_SEND_EKS_RX.
            ItemFunc[InitTestItems[3].ItemName] = new ItemsFunc[] { new ItemsFunc() {Dir = "rx", Func_Indx = FuncList_Indx.WAIT_AKEINIT_RX, TimeOut = 10000},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.READ_AKEINIT_RX, TimeOut = 10000 },
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKEINIT_WITH_CHANGING_RTX_RRX, TimeOut = 0 },
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKEINIT_WITH_CHANGING_UPSTREAM_FLAGS, TimeOut = 0 },
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKEINIT_TX, TimeOut = 0 },
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_AKESENDCERT_RX, TimeOut = 10000 },
                    new ItemsFunc() { Dir = "check", Func_Indx = FuncList_Indx.CHECK_2xEncrypted_ID_NOT_EQUAL_RRX, TimeOut = 0 },
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKESENDCERT_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_AKENOSTOREDKM_RX, TimeOut = 1000},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.READ_AKENOSTOREDKM_RX, TimeOut = 200},
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKENOSTOREDKM_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_LC_INIT_RX, TimeOut = 20},
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_LC_INIT_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKEINIT_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_AKESENDCERT_RX, TimeOut = 10000},
                    new ItemsFunc() { Dir = "check", Func_Indx = FuncList_Indx.CHECK_2xEncrypted_ID_NOT_EQUAL_RRX, TimeOut = 0},
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKESENDCERT_STORED_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_AKENOSTOREDKM_RX, TimeOut = 200},
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKENOSTOREDKM_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_LC_INIT_RX, TimeOut = 20},
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_LC_INIT_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_SKE_SEND_EKS_RX, TimeOut = 0}
            };
            // Index 4 (2C-02) forwards and checks a second AKE_Init after the first locality step.
            // It does not forward that certificate. Instead it reads and forwards a fresh AKE_Init
            // and runs a complete no-stored exchange through to SKE_Send_Eks.
            ItemFunc[InitTestItems[4].ItemName] = new ItemsFunc[] { new ItemsFunc() {Dir = "rx", Func_Indx = FuncList_Indx.WAIT_AKEINIT_RX, TimeOut = 10000},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.READ_AKEINIT_RX, TimeOut = 10000 },
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKEINIT_WITH_CHANGING_RTX_RRX, TimeOut = 0 },
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKEINIT_WITH_CHANGING_UPSTREAM_FLAGS, TimeOut = 0 },
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKEINIT_TX, TimeOut = 0 },
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_AKESENDCERT_RX, TimeOut = 10000 },
                    new ItemsFunc() { Dir = "check", Func_Indx = FuncList_Indx.CHECK_2xEncrypted_ID_NOT_EQUAL_RRX, TimeOut = 0 },
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKESENDCERT_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_AKENOSTOREDKM_RX, TimeOut = 1000},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.READ_AKENOSTOREDKM_RX, TimeOut = 200},
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKENOSTOREDKM_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_LC_INIT_RX, TimeOut = 20},
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_LC_INIT_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKEINIT_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_AKESENDCERT_RX, TimeOut = 10000},
                    new ItemsFunc() { Dir = "check", Func_Indx = FuncList_Indx.CHECK_2xEncrypted_ID_NOT_EQUAL_RRX, TimeOut = 0},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.READ_AKEINIT_RX, TimeOut = 0},
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKEINIT_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_AKESENDCERT_RX, TimeOut = 10000},
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKESENDCERT_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_AKENOSTOREDKM_RX, TimeOut = 1000},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.READ_AKENOSTOREDKM_RX, TimeOut = 200},
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKENOSTOREDKM_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_LC_INIT_RX, TimeOut = 20},
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_LC_INIT_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_SKE_SEND_EKS_RX, TimeOut = 0}
            };
            // Index 5 (2C-03) runs the second exchange through FORWARD_AKENOSTOREDKM_TX, and its
            // check step is allowed 10000. CHECK_DUMP_STATUS then runs before a fresh AKE_Init
            // starts a full no-stored exchange.
            ItemFunc[InitTestItems[5].ItemName] = new ItemsFunc[] { new ItemsFunc() {Dir = "rx", Func_Indx = FuncList_Indx.WAIT_AKEINIT_RX, TimeOut = 10000},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.READ_AKEINIT_RX, TimeOut = 10000 },
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKEINIT_WITH_CHANGING_RTX_RRX, TimeOut = 0 },
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKEINIT_WITH_CHANGING_UPSTREAM_FLAGS, TimeOut = 0 },
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKEINIT_TX, TimeOut = 0 },
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_AKESENDCERT_RX, TimeOut = 10000 },
                    new ItemsFunc() { Dir = "check", Func_Indx = FuncList_Indx.CHECK_2xEncrypted_ID_NOT_EQUAL_RRX, TimeOut = 0 },
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKESENDCERT_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_AKENOSTOREDKM_RX, TimeOut = 1000},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.READ_AKENOSTOREDKM_RX, TimeOut = 200},
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKENOSTOREDKM_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_LC_INIT_RX, TimeOut = 20},
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_LC_INIT_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKEINIT_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_AKESENDCERT_RX, TimeOut = 10000},
                    new ItemsFunc() { Dir = "check", Func_Indx = FuncList_Indx.CHECK_2xEncrypted_ID_NOT_EQUAL_RRX, TimeOut = 10000},
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKESENDCERT_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_AKENOSTOREDKM_RX, TimeOut = 1000},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.READ_AKENOSTOREDKM_RX, TimeOut = 200},
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKENOSTOREDKM_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "check", Func_Indx = FuncList_Indx.CHECK_DUMP_STATUS, TimeOut = 0},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.READ_AKEINIT_RX, TimeOut = 0},
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKEINIT_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_AKESENDCERT_RX, TimeOut = 10000},
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKESENDCERT_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_AKENOSTOREDKM_RX, TimeOut = 1000},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.READ_AKENOSTOREDKM_RX, TimeOut = 200},
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKENOSTOREDKM_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_LC_INIT_RX, TimeOut = 20},
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_LC_INIT_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_SKE_SEND_EKS_RX, TimeOut = 0}
            };
            // Index 6 (2C-04) reads a fresh AKE_Init right after the first FORWARD_LC_INIT_TX. A
            // full no-stored exchange follows, with no check step in between.
            ItemFunc[InitTestItems[6].ItemName] = new ItemsFunc[] { new ItemsFunc() {Dir = "rx", Func_Indx = FuncList_Indx.WAIT_AKEINIT_RX, TimeOut = 10000},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.READ_AKEINIT_RX, TimeOut = 10000 },
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKEINIT_WITH_CHANGING_RTX_RRX, TimeOut = 0 },
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKEINIT_WITH_CHANGING_UPSTREAM_FLAGS, TimeOut = 0 },
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKEINIT_TX, TimeOut = 0 },
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_AKESENDCERT_RX, TimeOut = 10000 },
                    new ItemsFunc() { Dir = "check", Func_Indx = FuncList_Indx.CHECK_2xEncrypted_ID_NOT_EQUAL_RRX, TimeOut = 0 },
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKESENDCERT_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_AKENOSTOREDKM_RX, TimeOut = 1000},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.READ_AKENOSTOREDKM_RX, TimeOut = 200},
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKENOSTOREDKM_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_LC_INIT_RX, TimeOut = 20},
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_LC_INIT_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.READ_AKEINIT_RX, TimeOut = 0},
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKEINIT_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_AKESENDCERT_RX, TimeOut = 10000},
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKESENDCERT_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_AKENOSTOREDKM_RX, TimeOut = 1000},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.READ_AKENOSTOREDKM_RX, TimeOut = 200},
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKENOSTOREDKM_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_LC_INIT_RX, TimeOut = 20},
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_LC_INIT_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_SKE_SEND_EKS_RX, TimeOut = 0}
            };
            // Index 7 (2C-05) is identical to 2C-04, except that the first exchange also waits for
            // SKE_SEND_EKS before the new AKE_Init is read.
            ItemFunc[InitTestItems[7].ItemName] = new ItemsFunc[] { new ItemsFunc() {Dir = "rx", Func_Indx = FuncList_Indx.WAIT_AKEINIT_RX, TimeOut = 10000},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.READ_AKEINIT_RX, TimeOut = 10000 },
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKEINIT_WITH_CHANGING_RTX_RRX, TimeOut = 0 },
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKEINIT_WITH_CHANGING_UPSTREAM_FLAGS, TimeOut = 0 },
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKEINIT_TX, TimeOut = 0 },
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_AKESENDCERT_RX, TimeOut = 10000 },
                    new ItemsFunc() { Dir = "check", Func_Indx = FuncList_Indx.CHECK_2xEncrypted_ID_NOT_EQUAL_RRX, TimeOut = 0 },
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKESENDCERT_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_AKENOSTOREDKM_RX, TimeOut = 1000},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.READ_AKENOSTOREDKM_RX, TimeOut = 200},
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKENOSTOREDKM_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_LC_INIT_RX, TimeOut = 20},
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_LC_INIT_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_SKE_SEND_EKS_RX, TimeOut = 0},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.READ_AKEINIT_RX, TimeOut = 0},
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKEINIT_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_AKESENDCERT_RX, TimeOut = 10000},
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKESENDCERT_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_AKENOSTOREDKM_RX, TimeOut = 1000},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.READ_AKENOSTOREDKM_RX, TimeOut = 200},
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_AKENOSTOREDKM_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_LC_INIT_RX, TimeOut = 20},
                    new ItemsFunc() { Dir = "tx", Func_Indx = FuncList_Indx.FORWARD_LC_INIT_TX, TimeOut = 0},
                    new ItemsFunc() { Dir = "rx", Func_Indx = FuncList_Indx.WAIT_SKE_SEND_EKS_RX, TimeOut = 0}
            };

        }

        /// <summary>
        /// Adds NavigationView to the navigation region only when the permission bit read in the
        /// constructor is set.
        /// </summary>
        protected override void InitializeModule()
        {
            if ((Permissions & 0x80000u) != 0)
                RegionManager.RegisterViewWithRegion(RegionNames.NavigationRegion, typeof(NavigationView));
        }

        /// <summary>
        /// Registers HomeView for navigation under the same bit; without the bit the module
        /// contributes no views.
        /// </summary>
        protected override void RegisterViewsAndTypes()
        {
            if ((Permissions & 0x80000u) != 0)
                Container.RegisterNavigationType(typeof(HomeView));
        }

        /// <summary>
        /// Returns the shared array itself, so callers that change IsSelected or TestResult change
        /// what run_source reads.
        /// </summary>
        public static TestItems[] GetTestItems()
        {
            return InitTestItems;
        }
        /// <summary>
        /// Hands out the single equipment instance that run_source drives; callers act on the same
        /// object and its initialized state.
        /// </summary>
        public static hdcp2xTE_core Get_TECore()
        {
            return TE_core;
        }
        /// <summary>
        /// Sets how many repetitions run_source performs for each selected item. With 0 the
        /// repetition loop is skipped, but the item's row is still added and its TestResult stays
        /// Incomplete.
        /// </summary>
        public static void Set_Repeat_Times(uint rep_times)
        {
            g_Repeat_Times = rep_times;
        }
        /// <summary>
        /// Base timeout handed to ResultChkDialog. run_source multiplies it by ten when video is
        /// expected, so the default 60 becomes 600 for those items and stays 60 for the others.
        /// </summary>
        public static void Set_TimerCount(int timercnt)
        {
            g_TimerCount = timercnt;
        }
        /// <summary>
        /// Text printed ahead of each iteration's Begin banner in the result log.
        /// </summary>
        public static void SettingInfo(string settinginfo)
        {
            g_SettingInfo = settinginfo;
        }
        /// <summary>
        /// When false, run_source still fills the table and the report object but skips SaveReport.
        /// </summary>
        public static void SetIsGenerateReport(bool IsGenerateReport)
        {
            g_IsGenerateReport = IsGenerateReport;
        }

        /// <summary>
        /// Setting false makes the next run_source perform the full bring-up again. Setting true
        /// makes it take the short path, which only repeats hdcp2xTE_init and turns video on.
        /// </summary>
        public static void SetTEInitialized(bool bTEInitialized)
        {
            g_TEInitialized = bTEInitialized;
        }

        /// <summary>
        /// Stores the status target; SetStatusText does nothing until this is set.
        /// </summary>
        public static void SetStatusTextBlock(TextBlock txtblk)
        {
            g_StatusTextBlock = txtblk;
        }
        /// <summary>
        /// Safe to call from the test worker thread. Off the UI thread the text is set through a
        /// synchronous Dispatcher.Invoke at Send priority, so the caller waits until the update is
        /// applied.
        /// </summary>
        public static void SetStatusText(string txt)
        {
            if (g_StatusTextBlock == null) return;
            if (Thread.CurrentThread != g_StatusTextBlock.Dispatcher.Thread)
            {
                g_StatusTextBlock.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, new Action(
                    delegate()
                    {
                        g_StatusTextBlock.Text = txt;
                    }));
            }
            else
                g_StatusTextBlock.Text = txt;
        }
        /// <summary>
        /// Index into InitTestItems that SetControlHandler describes; a negative value selects the
        /// generic header. Call this before SetControlHandler, because the header is written only
        /// once, at that point.
        /// </summary>
        public static void SetFocusItem(int itemNum)
        {
            g_FocusItem = itemNum;
        }
        /// <summary>
        /// Log_Win must be a RichTextBox. run_source casts it with as and uses its Dispatcher, and
        /// also passes it to hdcp2xTE_init.
        /// </summary>
        public static void SetLogHandler(object LogHandler)
        {
            Log_Win = LogHandler;
        }
        /// <summary>
        /// Stored as object; SetStartButtonStatus treats it as a Button.
        /// </summary>
        public static void SetStartButtonHandler(object StartButton)
        {
            g_startbutton = StartButton;
        }
        /// <summary>
        /// Does nothing when no button has been registered. Like SetStatusText, it marshals to the
        /// button's dispatcher thread and blocks until done. run_source disables the button before
        /// the item loop and re-enables it on both exits that follow.
        /// </summary>
        public static void SetStartButtonStatus(bool bEnable)
        {
            if (g_startbutton != null)
            {
                if (Thread.CurrentThread != (g_startbutton as Button).Dispatcher.Thread)
                {
                    (g_startbutton as Button).Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, new Action(
                        delegate()
                        {
                            (g_startbutton as Button).IsEnabled = bEnable;
                        }));
                }
                else
                    (g_startbutton as Button).IsEnabled = bEnable;
            }
        }
        /// <summary>
        /// Writes a one-line header to the RichTextBox immediately, using g_FocusItem to pick the
        /// item. g_FocusItem must be negative or a valid index into the eight-entry InitTestItems.
        /// </summary>
        public static void SetControlHandler(object rtfItem)
        {
            g_rtfItem = rtfItem;
            if (g_FocusItem >= 0)
                (g_rtfItem as RichTextBox).AppendText(string.Format("Item <{0}>: {1}\r\n", InitTestItems[g_FocusItem].ItemName, InitTestItems[g_FocusItem].ItemDesc));
            else
                (g_rtfItem as RichTextBox).AppendText("Receiver Test");
        }

        public static object GetControlHandler()
        {
            return g_rtfItem;
        }

        /// <summary>
        /// Lets other code apply the same bit tests. The value stays 0 until a constructor has
        /// found the HDCP registry key.
        /// </summary>
        public static UInt32 GetPermissions()
        {
            return Permissions;
        }
        /// <summary>
        /// Handler for ResultChkDialog.OnVideoCheckEvent. run_source compares the stored value
        /// against the expected video type, and nothing resets it between iterations.
        /// </summary>
        public static void SetVideoStatus(int VideoType)
        {
            g_OutVideoType = VideoType;
        }

        /// <summary>
        /// Returns true only when a Log_ or Report_ folder for this model already exists and the
        /// operator declines to overwrite it. Returns false when neither folder exists, when the
        /// operator agrees, or when TE_core is null.
        /// </summary>
        public static bool CheckExistDirectory()
        {
            string strReportPath = "", strLogPath = "", strReportName = "", strLogName = "";
            bool reportdirExist = false, logdirExist = false;
            bool bReportOrLogExist = false;
            if (TE_core != null)
            {
                // Characters Windows forbids in file names become underscores. For example,
                // company "A/B" and model "X:1" give "A_B_X_1", so the folders checked are
                // Log_A_B_X_1 and Report_A_B_X_1 under GetLogPath().
                string strModelName = TE_core.GetCompanyName() + "_" + TE_core.GetProductModelNumber();
                strModelName = strModelName.Replace("?", "_");
                strModelName = strModelName.Replace("/", "_");
                strModelName = strModelName.Replace("\\", "_");
                strModelName = strModelName.Replace("|", "_");
                strModelName = strModelName.Replace("*", "_");
                strModelName = strModelName.Replace("<", "_");
                strModelName = strModelName.Replace(">", "_");
                strModelName = strModelName.Replace(":", "_");
                strModelName = strModelName.Replace("\"", "_");
                strReportName = "Report_" + strModelName;
                strLogName = "Log_" + strModelName;
                strLogPath = TE_core.GetLogPath() + "\\" + strLogName;
                logdirExist = System.IO.Directory.Exists(strLogPath);
                strReportPath = TE_core.GetLogPath() + "\\" + strReportName;
                reportdirExist = System.IO.Directory.Exists(strReportPath);
            }
            // Neither folder present means there is nothing to overwrite, so no prompt is shown.
            if (reportdirExist == false && logdirExist == false)
            {
                bReportOrLogExist = false;
            }
            else
            {
                // When both folders exist, the prompt names only the log folder.
                if (Xceed.Wpf.Toolkit.MessageBox.Show(String.Format("Overwrite the existing directory({0})?", (logdirExist == true) ? strLogPath : strReportPath), "Warning", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    bReportOrLogExist = false;
                else
                    bReportOrLogExist = true;
            }
            return bReportOrLogExist;

        }
        /// <summary>
        /// Runs every selected receiver item and returns the last error value seen. Only "sink" and
        /// "repeater" are accepted for dut; run_iter and special_mode are not read. Log clearing
        /// and the video-check dialog happen only when the caller is not on the RichTextBox's
        /// dispatcher thread. On that thread they are skipped, and the dialog result stays true.
        /// </summary>
        public static UInt32 run_source(string dut, UInt32 run_iter = 1, UInt32 special_mode = 0)
        {
            Field fm = null;
            DataRow newrow = null;

            // The data set, table and report are created once and reused; later runs clear the old
            // rows, so the table holds only this run's items.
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

            // Fields are added only when the report is created, so repeated runs do not duplicate
            // columns. The title and chart settings below are reapplied on every call.
            if (report == null)
            {
                report = new Report();
                fm = new Field("Item", "Item");
                report.ReportFields.Add(fm);
                fm = new Field("Description", "Description");
                report.ReportFields.Add(fm);
                fm = new Field("Result", "Result");
                report.ReportFields.Add(fm);
            }
            // The title follows the equipment's version string: "2.2" selects the HDCP2.2 title,
            // and anything else the HDCP2.3 title.
            if (TE_core.g_VERSION == "2.2")
                report.ReportTitle = "HDCP2.2 Report(BetaVersion_2.13)";
            else
                report.ReportTitle = "HDCP2.3 Report(BetaVersion_2.13)";
            report.ReportFont = "Arial";
            report.IncludeChart = true;
            report.ChartTitle = "Test Result Statistic";
            report.ChartChangeOnField = "Result";
            // Every row added later sets TestNum, the value field named here, to 1, and Result is
            // the field the chart changes on.
            report.ChartValueField = "TestNum";
            report.ChartLabelHeader = "Status";
            report.ReportSource = dataSet;
            RichTextBox rtb = Log_Win as RichTextBox;
 
            // Resets the log box to the gray header paragraph; skipped when already on the UI
            // thread.
            if (Thread.CurrentThread != rtb.Dispatcher.Thread)
            {
                rtb.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, new Action(
                    delegate()
                    {
                        rtb.Document.Blocks.Clear();
                        rtb.Document.Blocks.Add(newExternalParagraph[0]);
                        rtb.AppendText("\r\n");
                    }));
            }

            if (TE_core == null)
            {
                TE_core = new hdcp2xTE_core();
            }

            string strReportPath = "";
            string strLogPath = "";
            // Same cleanup as CheckExistDirectory. The two must stay identical, or the overwrite
            // prompt checks different folders from the ones written. These are folder names only;
            // GetLogPath() is prefixed where files are written.
            string strModelName = TE_core.GetCompanyName() + "_" + TE_core.GetProductModelNumber();
            strModelName = strModelName.Replace("?", "_");
            strModelName = strModelName.Replace("/", "_");
            strModelName = strModelName.Replace("\\", "_");
            strModelName = strModelName.Replace("|", "_");
            strModelName = strModelName.Replace("*", "_");
            strModelName = strModelName.Replace("<", "_");
            strModelName = strModelName.Replace(">", "_");
            strModelName = strModelName.Replace(":", "_");
            strModelName = strModelName.Replace("\"", "_");
            strReportPath = "Report_" + strModelName;
            strLogPath = "Log_" + strModelName;
            UInt32 error = 0;

            // On first use, runs the full bring-up: hdcp2xTE_init in the "source" role, polling
            // off, video muted, TE_configure(1), then init(""). Any nonzero return aborts the run
            // (with 1 for the first call) and leaves g_TEInitialized false, so the next run
            // retries. The one-second sleep happens only on this path.
            if (!g_TEInitialized)
            {
                if (TE_core.hdcp2xTE_init("source", Log_Win, null, strLogPath, "ReceiverInitLog.txt", false) != 0) return 1;
                TE_core.polling_off();
                TE_core.VideoMute(1);
                TE_core.TE_configure(1);
                error = TE_core.init("");
                if (error != 0) return error;
                g_TEInitialized = true;
                Thread.Sleep(1000);
            }
            else
            {
                // When already initialized, calls hdcp2xTE_init again with this run's log folder
                // name and log window, and ignores its return code.
                TE_core.hdcp2xTE_init("source", Log_Win, null, strLogPath, "ReceiverInitLog.txt", false);
                TE_core.VideoOn();
                TE_core.print_log("TE has been initialized!!\r\n");
            }


            // Checked after initialization, so an unaccepted dut value still leaves the equipment
            // initialized. The function then returns 1 without touching items or the start button.
            if ((dut != "sink") && (dut != "repeater"))
            {
                TE_core.print_log(string.Format("You have to choose between \"source\" or \"repeater\"\r\n"));
                return 1;
            }

            switch (dut)
            {
                case "sink":
                case "repeater":
                    // Selected items (IsSelected true, or null for the indeterminate state) are
                    // reset to Incomplete and cleared in the navigation view before any item runs.
                    // An early cancel therefore leaves the later items showing Incomplete.
                    for (int i = 0; i < InitTestItems.Length; i++)
                    {
                        if (InitTestItems[i].IsSelected == true || InitTestItems[i].IsSelected == null)
                        {
                            NavigationView.SetResult(i, null);
                            InitTestItems[i].TestResult = "Incomplete";
                        }
                    }
                    SetStartButtonStatus(false);
                    // Counts iterations across all items to alternate paragraph colors. The first
                    // iteration gets index 1 and paragraph 2, the second gets paragraph 1, and so
                    // on.
                    int index = 0;
                    _Test_Result testResult = _Test_Result.R_Input_HDCP_Done;
                    for (int i = 0; i < InitTestItems.Length; i++)
                    {
                        // Items without a step table, such as the first two entries of
                        // InitTestItems, are skipped entirely and get no table row.
                        if (ItemFunc.ContainsKey(InitTestItems[i].ItemName))
                        {
                            if (InitTestItems[i].IsSelected == true || InitTestItems[i].IsSelected == null)
                            {
                                int defaultVideoType = (int)_OutVideoTypeEnum.E_NoVideo;
                                report.AddTestItem(InitTestItems[i].ID, InitTestItems[i].ItemName, InitTestItems[i].ItemDesc, 20);
                                SetStatusText(InitTestItems[i].ItemName + " test is running");
                                error = 0;
                                defaultVideoType = (int)_OutVideoTypeEnum.E_NoVideo;
                                // Clears the log box once per item; each repetition clears it
                                // again below.
                                if (Thread.CurrentThread != rtb.Dispatcher.Thread)
                                {
                                    rtb.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, new Action(
                                        delegate()
                                        {
                                            rtb.Document.Blocks.Clear();
                                        }));
                                }
                                // Each repetition is a complete attempt: fresh log file, equipment
                                // re-init, step sequence, dump, operator check and verdict.
                                for (UInt32 rep = 0; rep < g_Repeat_Times; rep++)
                                {
                                    index++;
                                    if (Thread.CurrentThread != rtb.Dispatcher.Thread)
                                    {
                                        rtb.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, new Action(
                                            delegate()
                                            {
                                                rtb.Document.Blocks.Clear();
                                                // Each iteration forces a garbage collection and
                                                // waits for finalizers on the UI thread before
                                                // adding the next paragraph.
                                                GC.Collect();
                                                GC.WaitForPendingFinalizers();
                                                if (index % 2 == 0)
                                                    rtb.Document.Blocks.Add(newExternalParagraph[1]);
                                                else
                                                    rtb.Document.Blocks.Add(newExternalParagraph[2]);
                                                rtb.AppendText("\r\n");
                                            }));
                                    }
                                    testResult = _Test_Result.R_Input_HDCP_Done;
                                    // Opens one log file per iteration, numbered from 1; for
                                    // example, "2C-02_2.txt" is the second repetition of 2C-02.
                                    // AddTestTrial later links to this file through
                                    // GetLogFileName.
                                    TE_core.createlogfile(String.Format(InitTestItems[i].ItemName + "_{0}.txt", rep + 1));
                                    TE_core.print_result(string.Format("Test Time:{0} (BetaVersion_2.13)\r\n", DateTime.Now));
                                    TE_core.print_result(g_SettingInfo + "\r\n" +
                                        string.Format("================Test Item({0}) Iteration({1}) Begin===============\r\n", InitTestItems[i].ItemName, rep + 1));
                                    // Real-time logging stays off while the step sequence runs and
                                    // is turned back on after the dump.
                                    TE_core.SetLogRealTime(false);

                                    // Re-init, trigger setup for the source device and
                                    // configure_run all happen before VideoOn and the first step.
                                    TE_core.re_init();
                                    TE_core.msg_trig_init(TE_core.get_dev("source"));

                                    TE_core.configure_run("", 0);
                                    TE_core.VideoOn();
                                    // Steps run strictly in table order, each with its own Dir and
                                    // TimeOut. The first nonzero return stops the sequence and
                                    // becomes the iteration's error.
                                    for (int sc = 0; sc < ItemFunc[InitTestItems[i].ItemName].Length; sc++)
                                    {
                                        error = TE_core.TE_CallSourceFunc((uint)ItemFunc[InitTestItems[i].ItemName][sc].Func_Indx, ItemFunc[InitTestItems[i].ItemName][sc].Dir, TE_core.get_dev("source"), ItemFunc[InitTestItems[i].ItemName][sc].TimeOut);
                                        if (error != 0)
                                        {
                                            break;
                                        }
                                    }

                                    // The dump always runs, but its return replaces error only
                                    // when every step succeeded, so a failing step's code is kept.
                                    if (error == 0)
                                        error = TE_core.msg_trig_dump(TE_core.get_dev("source"), 16);
                                    else
                                        TE_core.msg_trig_dump(TE_core.get_dev("source"), 16);
                                    TE_core.SetLogRealTime(true);
                                    TE_core.print_result("\r\n");
                                    // Provisional result: a step failure shows as failed now. A
                                    // success shows as passed only for items expecting no video;
                                    // items that expect video wait for the operator.
                                    if (error != 0)
                                    {
                                        NavigationView.SetResult(i, false);
                                    }
                                    else
                                    {
                                        if (InitTestItems[i].IsOutVideo != "O")
                                            NavigationView.SetResult(i, true);
                                    }
                                    // Items marked "O" expect good video with HDCP (0); all others
                                    // expect no video (2). An "O" item whose steps failed gets a
                                    // dialog that does not expect video.
                                    defaultVideoType = InitTestItems[i].IsOutVideo == "O" ? (int)_OutVideoTypeEnum.E_GoodVideoWithHDCP : (int)_OutVideoTypeEnum.E_NoVideo;
                                    bool? dlgresult = true;

                                    if (Thread.CurrentThread != rtb.Dispatcher.Thread)
                                    {
                                        rtb.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, new Action(
                                            delegate()
                                            {
                                                bool videoExpected = InitTestItems[i].IsOutVideo == "O" && error == 0;
                                                // The Invoke is synchronous, so the worker blocks
                                                // while the modal dialog is open. The dialog reports
                                                // the observed video through SetVideoStatus, and its
                                                // ShowDialog result decides whether testing
                                                // continues.
                                                ResultChkDialog dlgResult = new ResultChkDialog(videoExpected, InitTestItems[i].ItemName, videoExpected ? g_TimerCount * 10 : g_TimerCount, defaultVideoType);
                                                dlgResult.OnVideoCheckEvent += new ResultChkDialog.VideoCheckEvent(SetVideoStatus);
                                                dlgresult = dlgResult.ShowDialog();
                                            }));
                                    }

                                    // Final verdict for the iteration: pass only when there is no
                                    // error and the reported video type equals the expected one.
                                    // For example, an "X" item that succeeds but is reported as
                                    // E_VideoSnow (1) fails, because 1 differs from E_NoVideo (2).
                                    if (error != 0 || g_OutVideoType != defaultVideoType)
                                    {
                                        NavigationView.SetResult(i, false);
                                    }
                                    else
                                    {
                                        NavigationView.SetResult(i, true);
                                    }

                                    // Turns polling off and lifts the mute after every iteration,
                                    // whatever the outcome.
                                    TE_core.polling_off();
                                    TE_core.VideoMute(0);
                                    TE_core.print_result(String.Format("\r\n================Test Item({0}) Iteration({1}) {2} ===============\r\n", InitTestItems[i].ItemName, rep + 1, (error == 0) ? ((g_OutVideoType == defaultVideoType) ? "Passed" : "Video Output Wrong") : "Failed"));
                                    // The same rule as the verdict above, expressed as the report
                                    // enum.
                                    testResult = (error == 0) ? ((g_OutVideoType == defaultVideoType) ? _Test_Result.R_Input_HDCP_PASS : _Test_Result.R_Input_HDCP_Fail) : _Test_Result.R_Input_HDCP_Fail;

                                    // The trial links to this iteration's log file under
                                    // GetLogPath()\Log_<model>\.
                                    report.AddTestTrial(InitTestItems[i].ID, testResult, TE_core.GetLogPath() + "\\" + strLogPath + "\\" + TE_core.GetLogFileName());
                                    // Failed sticks across repetitions: with three repetitions
                                    // that pass, fail, then pass, the item ends Failed.
                                    if (InitTestItems[i].TestResult != "Failed")
                                    {
                                        InitTestItems[i].TestResult = (error == 0) ? ((g_OutVideoType == defaultVideoType) ? "Passed" : "Failed") : "Failed";
                                    }

                                    // A dialog closed with anything but true ends the whole run at
                                    // once. The item's total result is set from this iteration,
                                    // the equipment is released and the button re-enabled. No
                                    // table row is added for this item, and the HTML report is not
                                    // saved.
                                    if (dlgresult != true)
                                    {
                                        report.SetTotalResult(InitTestItems[i].ID, testResult);
                                        TE_core.release();
                                        SetStatusText("All tests are finished");
                                        SetStartButtonStatus(true);
                                        return error;
                                    }

                                }
                                // One row per executed item, summarizing all its repetitions.
                                newrow = dataTable.NewRow();
                                newrow["ID"] = InitTestItems[i].ID;
                                newrow["Item"] = InitTestItems[i].ItemName;
                                newrow["Description"] = InitTestItems[i].ItemDesc;
                                newrow["Result"] = InitTestItems[i].TestResult;
                                newrow["TestNum"] = 1;
                                dataTable.Rows.Add(newrow);
                                // Incomplete, which occurs only when no repetition ran, matches
                                // none of these branches, so testResult keeps its earlier value.
                                if (InitTestItems[i].TestResult == "Passed")
                                    testResult = _Test_Result.R_Input_HDCP_PASS;
                                else if (InitTestItems[i].TestResult == "Failed")
                                    testResult = _Test_Result.R_Input_HDCP_Fail;
                                else if (InitTestItems[i].TestResult == "Warning")
                                    testResult = _Test_Result.R_Input_HDCP_Related;
                                report.SetTotalResult(InitTestItems[i].ID, testResult);
                                SetStatusText(InitTestItems[i].ItemName + " test is finished");
                            }
                            else
                            {
                                // Unselected items that have a step table still get a row,
                                // carrying whatever TestResult they hold from an earlier run.
                                newrow = dataTable.NewRow();
                                newrow["ID"] = InitTestItems[i].ID;
                                newrow["Item"] = InitTestItems[i].ItemName;
                                newrow["Description"] = InitTestItems[i].ItemDesc;
                                newrow["Result"] = InitTestItems[i].TestResult;
                                newrow["TestNum"] = 1;
                                dataTable.Rows.Add(newrow);
                            }
                        }
                    }
                    // Releases the equipment after the last item. g_TEInitialized is not cleared
                    // here, so the next run takes the short initialization path.
                    TE_core.release();
                    // Written to GetLogPath()\Report_<model>\HDCP2x_Report.html, the folder
                    // CheckExistDirectory asks about.
                    if (g_IsGenerateReport) report.SaveReport(TE_core, TE_core.GetLogPath() + "\\" + strReportPath, "HDCP2x_Report.html");
                    SetStatusText("All tests are finished");
                    SetStartButtonStatus(true);
                    break;
            }
            return error;
        }
        /// <summary>
        /// The order of this array fixes the constructor's step-table keys (indices 2 through 7)
        /// and the indices used by SetFocusItem and NavigationView.SetResult. IsOutVideo "O" means
        /// video output is expected once the steps succeed; any other value expects none. Entries 0
        /// and 1 have no step table, so run_source never runs them.
        /// </summary>
        public static TestItems[] InitTestItems = new TestItems[]{ 
            new TestItems(){IsSelected=false, ID=257, ItemName="2C Upstream With Transmitter", ItemDesc="", IsOutVideo="O",TestResult="Incomplete"},
            new TestItems(){IsSelected=false,ID=513,ItemName="2C-01",ItemDesc="Regular Procedure - With transmitter",IsOutVideo="X",TestResult="Incomplete"},
            new TestItems(){IsSelected=false,ID=769,ItemName="2C-01T1",ItemDesc="Regular Procedure (AKE_No_Stored_km)",IsOutVideo="O",TestResult="Incomplete"},
            new TestItems(){IsSelected=false,ID=770,ItemName="2C-01T2",ItemDesc="Regular Procedure (AKE_Stored_km)",IsOutVideo="O",TestResult="Incomplete"},
            new TestItems(){IsSelected=false,ID=514,ItemName="2C-02",ItemDesc="Irregular Procedure - New Authentication after AKE_Init",IsOutVideo="O",TestResult="Incomplete"},
            new TestItems(){IsSelected=false,ID=515,ItemName="2C-03",ItemDesc="Irregular Procedure - New Authentication during Locality Check",IsOutVideo="O",TestResult="Incomplete"},
            new TestItems(){IsSelected=false,ID=516,ItemName="2C-04",ItemDesc="Irregular Procedure - New Authentication after SKE_Send_Eks",IsOutVideo="O",TestResult="Incomplete"},
            new TestItems(){IsSelected=false,ID=517,ItemName="2C-05",ItemDesc="Irregular Procedure - New Authentication during Link Synchronization",IsOutVideo="O",TestResult="Incomplete"}
        };

        /// <summary>
        /// Maps each item name to its ordered step list; filled by the constructor only when the
        /// permission bit is set.
        /// </summary>
        public static Dictionary<string, ItemsFunc[]> ItemFunc = new Dictionary<string, ItemsFunc[]>();
        /// <summary>
        /// Shared by all callers; Get_TECore hands out this same instance.
        /// </summary>
        public static hdcp2xTE_core TE_core = new hdcp2xTE_core();
        /// <summary>
        /// Chooses the full or short bring-up in run_source; set true only after init succeeds.
        /// </summary>
        public static bool g_TEInitialized = false;
        public static object Log_Win = null;
        public static object g_startbutton = null;
        public static object g_rtfItem = null;
        /// <summary>
        /// Repetitions per item, set by Set_Repeat_Times.
        /// </summary>
        private static UInt32 g_Repeat_Times = 1;
        private static int g_TimerCount = 60;
        /// <summary>
        /// Null by default; concatenation then turns it into an empty line ahead of the Begin
        /// banner.
        /// </summary>
        private static string g_SettingInfo = null;
        /// <summary>
        /// The report, data set and table persist between runs; run_source reuses or resets them.
        /// </summary>
        private static Report report = null;
        private static DataSet dataSet = null;
        private static DataTable dataTable = null;
        private static bool g_IsGenerateReport = true;
        private static TextBlock g_StatusTextBlock = null;
        /// <summary>
        /// A negative value means no focused item.
        /// </summary>
        private static int g_FocusItem = -1;
        /// <summary>
        /// The same three Paragraph objects are added back to the log box after each clear, rather
        /// than new ones.
        /// </summary>
        public static Paragraph[] newExternalParagraph = new Paragraph[] { new Paragraph(new Run("")), new Paragraph(new Run("")), new Paragraph(new Run("")) };
        /// <summary>
        /// Bit mask from the registry; only bit 0x80000 is tested in this class.
        /// </summary>
        private static UInt32 Permissions = 0;
        /// <summary>
        /// Last video type reported by the dialog; starts as E_NoVideo.
        /// </summary>
        private static int g_OutVideoType = (int)_OutVideoTypeEnum.E_NoVideo;
        /// <summary>
        /// The numeric values are what the dialog reports and what run_source compares. Only
        /// E_GoodVideoWithHDCP and E_NoVideo are ever expected, so a report of either of the other
        /// two always fails an item.
        /// </summary>
        private enum _OutVideoTypeEnum
        {
            E_GoodVideoWithHDCP = 0,
            E_VideoSnow = 1,
            E_NoVideo = 2,
            E_PartVideoMute = 3
        }
        
    }
}
