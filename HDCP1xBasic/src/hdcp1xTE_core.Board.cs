using System.Collections;
using System.Windows.Controls;
using FXLibrary;
#if HDCP2X
using HDCP1xBasic;

namespace HDCP2xBasic
#else
namespace HDCP1xBasic
#endif
{
    // Opening the board and the settings that both cores share (compiled into HDCP2xBasic too).
#if HDCP2X
    public partial class hdcp2xTE_core
#else
    public partial class hdcp1xTE_core
#endif
    {
        string g_TE_VERSION = "";

        #region board open / configuration (called by the modules)
        /// <summary>
        /// Sets the role ("source"/"sink"), the log window and the log folder, opens the init log,
        /// and on the first call opens the board (the user picks it when the scan finds several)
        /// and builds the engines and the clock. logExWin and the 2.x core's last
        /// argument are not read; the 2.x core opens the first board. 0 = OK.
        /// </summary>
#if HDCP2X
        public uint hdcp2xTE_init(string mode, object logWin, object logExWin, string logDir, string initLogName, bool bReserved = false)
#else
        public uint hdcp1xTE_init(string mode, object logWin, object logExWin, string logDir, string initLogName)
#endif
        {
            g_mode = mode;
            s_logwin = (RichTextBox)logWin;
            LogDir = logDir;
            createlogfile(initLogName);
            if (FXintf != null) return 0;

            usbScanList = FX2intf.UsbScan();
            selectedScanItem = 0;
            if (usbScanList.Count == 0)
            {
                print_result("Error: No TE board found on USB!\r\n");
                return 1;
            }
#if !HDCP2X
            if (usbScanList.Count > 1 && s_logwin != null && s_logwin.Dispatcher.Invoke(() => new MessageBoxWin1(this).ShowDialog()) != true)
            {
                print_result("Error: No TE board selected!\r\n");
                return 1;
            }
#endif
            FX2intf board = new FX2intf();
            if (board.Open(selectedScanItem) != 0)
            {
                print_result(string.Format("Error: Can't open TE board {0}!\r\n", usbScanList[selectedScanItem]));
                return 1;
            }
            FXintf = board;
            source.DevName = "source";
            sink.DevName = "sink";
            extsource.DevName = "extsource";
            set_base_addr(FXintf, 0x1000, ref source);
            set_base_addr(FXintf, 0x3000, ref sink);
            set_base_addr(FXintf, 0x5000, ref extsource);
            g_Clock = new Clock(FXintf, this);
            return 0;
        }

        /// <summary>
        /// Programs synthesizer 1 with the pixel clock (kHz) of the timing vpg_set programs next;
        /// "NOPE" leaves the clock as it is.
        /// </summary>
        uint pll_set(string timing)
        {
            uint pixel_clock;
            if (timing == "480p" || timing == "576p50") pixel_clock = 27000;
            else if (timing == "720p") pixel_clock = 74250;
            else if (timing == "1080p") pixel_clock = 148500;
            else return 0;
            g_Clock.clockSyncSet(0x212, pixel_clock, pixel_clock, pixel_clock);
            return 0;
        }

        public ArrayList GetUsbScanList()
        {
            return usbScanList;
        }

        public void SetSelectedScanItem(int index)
        {
            selectedScanItem = index;
        }

        /// <summary>
        /// Holds the source engine's RISC, which polls the DUT, in reset; init_run_core releases it.
        /// </summary>
        public uint polling_off()
        {
            return risc_reset_assert(source);
        }

        public devstruct get_dev(string name)
        {
            if (name == "source") return source;
            if (name == "sink") return sink;
            return extsource;
        }

        public void SetLogRealTime(bool bRealTime) { g_realtime_log = bRealTime; }
        public void Set_TE_VERSION(string version) { g_TE_VERSION = version; }
        public string Get_VERSION() { return g_VERSION; }
        public string Get_DEVICE() { return g_DEVICE; }
        public void Set_verbose(uint verbose) { g_verbose = verbose; }
        public void Set_interim_verbose(uint verbose) { g_interim_verbose = verbose; }
        public void Set_Authe_Count(uint authe_count) { g_authe_count = authe_count; }
        public void Set_HPD_time(uint hpd_time) { g_HPD_time = hpd_time; }
        #endregion
    }
}
