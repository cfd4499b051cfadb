using System;
using System.Collections;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.IO;
using System.Reflection;

using FXLibrary;
using HDCP1xBasic;

#if HDCP2X
namespace HDCP2xBasic {
    public partial class hdcp2xTE_core {
#else
namespace HDCP1xBasic {
    public partial class hdcp1xTE_core {
#endif

        /// <summary>
        /// For "tx" this drives the connect state at once and always returns 0. For "rx" it waits
        /// up to time for the link and returns that wait's error code. Any other dir does nothing.
        /// </summary>
        public uint Connect(string dir, devstruct dev, uint time=0){
            if(g_verbose != 0){
                print_log(string.Format("{4,-4}{0}{1}{2}::{3}\r\n",dev.DevName, (dir == "tx")?"->":"<-", dir,MethodInfo.GetCurrentMethod().Name,""));
            }
            uint e_flag=0;
            if(dir == "tx"){
                hdmi_connected( dev, 0);
            }else if(dir == "rx"){
                e_flag = wait_hdmi_connected( dev, (int)time);	//need to connect access time
            }
            return e_flag;
        }

        /// <summary>
        /// Always returns 0 in the 1.x build. The AUTH-done wait runs for every dir, including values
        /// that are neither "tx" nor "rx"; in the 2.x build it checks REAUTH_REQ and HPD while
        /// g_check_reauth_hpd is 1 and returns the wait's result.
        /// </summary>
        public uint HDCP_EN(string dir, devstruct dev, uint wait_time = 0){
            if(g_verbose != 0){
                print_log(string.Format("{4,-4}{0}{1}{2}::{3}\r\n",dev.DevName, (dir == "tx")?"->":"<-", dir,MethodInfo.GetCurrentMethod().Name,""));
            }
            uint tmp=0;
            if(dir == "tx" ){
                hdcp_enable( dev, wait_time);
                // Only the tx side triggers DDC at address 0, after encryption is enabled.
                trig_ddc( dev, 0);
            }else if(dir == "rx"){
                hdcp_enable( dev, wait_time);
            }
#if HDCP2X
            return wait_ms( dev, g_AUTH_done_time, g_check_reauth_hpd);
#else
            wait_ms( dev, g_AUTH_done_time);
            return tmp;
#endif
        }

enum ActionInd{
ReadBcapsInd=0,
ReadBstatusInd,
ReadBksvInd,
WriteAksvInd,
WriteAinfoInd,
WriteAnInd,
ReadR0pInd,
ReadRipInd,
ReadPjpInd,
DutVideoSigInd,
TeHdmiModeInd,
DutEncEnInd,
DutEncDisInd,
ReadKsvFifoInd,
ReadVpH0Ind,
ReadVpH1Ind,
ReadVpH2Ind,
ReadVpH3Ind,
ReadVpH4Ind,
ReadPartVp,
ActionMaxInd,
}

enum DDCADDR{
BksvStartAddr = 0,
BksvEndAddr = 4,
RipStartAddr = 0x8,
RipEndAddr = 0x9,
PjpAddr = 0xA,
AksvStartAddr = 0x10,
AksvEndAddr = 0x14,
AinfoAddr = 0x15,
AnStartAddr = 0x18,
AnEndAddr = 0x1F,
BcapsAddr = 0x40,
BstatusStartAddr = 0x41,
BstatusEndAddr = 0x42,
KsvFifoAddr = 0x43,
VpH0StartAddr = 0x20,
VpH0EndAddr =0x23,
VpH1StartAddr =0x24,
VpH1EndAddr =0x27,
VpH2StartAddr =0x28,
VpH2EndAddr =0x2B,
VpH3StartAddr =0x2C,
VpH3EndAddr =0x2F,
VpH4StartAddr =0x30,
VpH4EndAddr =0x33,
}
        /// <summary>
        /// Sends one message and blocks until the DDC transmitter is idle. The result is 0 or the
        /// error bits from tx_msg_done_check.
        /// </summary>
        public uint tx_msg(uint msg, uint msg_size, devstruct dev, uint wait_time) {
            if(g_verbose > 1){
                print_log(string.Format("{4,-4}({0}ms){1}(0x{2:x},0x{3:x})\r\n",get_time_ms( dev,REAL_TIME_ADDR),MethodInfo.GetCurrentMethod().Name,dev.regbase,msg,""));
            }

                // The FIFO is cleared here and again inside tx_msg_start; both clears run before
                // the message is queued.
                ddc_tx_fifo_init( dev);		//clear tx fifo	
            tx_msg_start( msg, msg_size, dev, wait_time);
            return( tx_msg_done_check( dev,wait_time));
        }

        public uint tx_msg_start(uint msg, uint msg_size, devstruct dev, float wait_time) {
            if(g_verbose > 1){
                print_log(string.Format("{4,-4}({0}ms){1}(0x{2:x},0x{3:x})\r\n",get_time_ms( dev, REAL_TIME_ADDR),MethodInfo.GetCurrentMethod().Name,dev.regbase,msg,""));
            }

                ddc_tx_fifo_init( dev);		//clear tx fifo
            if(wait_time != 0){
                // Converts milliseconds to the register's 1/16 ms ticks, keeping the fractional
                // part: 2.5 ms gives 2*16 + 8 = 40 ticks.
                uint i_wait_time = (uint)(wait_time) * 16 + (uint)((wait_time - (uint)(wait_time))*16);
                FXintf.wregWrite(dev.regbase + TX_MSG_START_WAIT_TIME,i_wait_time);
                // Bit 31 tells the hardware to hold the message for the programmed wait; the low
                // byte is the hardware message ID looked up from msg, and msg_size sits at bits 8
                // and up.
                FXintf.wregWrite(dev.regbase + TXMSG_RADDR, 0x80000000 | (msg_size << 8) | (msg_id[msg] & 0xff));
            }else{
                // With no wait, bit 31 stays clear and only size and message ID are written, so
                // the hardware sends at once.
                FXintf.wregWrite(dev.regbase + TXMSG_RADDR, (msg_size << 8) | (msg_id[msg] & 0xff));
            }
            return 0;
        }

        public uint tx_msg_done_check(devstruct dev,uint wait_time=0){
	    	// Returns at once when the transmitter is already idle, so no timeout is measured.
	    	if(((FXintf.wregRead(dev.regbase + S_RADDR) >> SR_DDC_TX_BUSY) & 1) == 0){ 
                return 0;
            }
            double time_start = get_time_ms(dev,REAL_TIME_ADDR);
            //--------
            //wait EN bit is set to 0
            while(((FXintf.wregRead(dev.regbase + S_RADDR) >> SR_DDC_TX_BUSY) & 1) == 1){ 
                // A lost link aborts the wait before the timeout check, so a disconnect is
                // reported as Error_hdmi_disconnected and not as a timeout.
                if(check_hdmi_connected( dev) == 0){
                    print_result(string.Format("Error: Error_hdmi_disconnected\r\n"));
                    return Error_hdmi_disconnected;
                }
                // The limit is the global DDC timeout plus this call's wait_time. A g_ddc_time_out
                // of 0 turns the timeout off, and the loop then waits until busy clears or the
                // link drops.
                if((get_time_ms(dev,REAL_TIME_ADDR) - time_start) > (g_ddc_time_out + wait_time)  &&  g_ddc_time_out!=0){
                    // The FIFO is cleared on timeout so a stuck message is not sent later.
                    ddc_tx_fifo_init( dev);		//clear tx fifo	
                    print_result(string.Format("Error: (Time out) DDC_TX_BUSY\r\n"));
                    return Error_msg_payload | Error_ddc_time_out;
                }
            }
            return 0;
        }
        
        /// <summary>
        /// Waits for a message header and checks its ID against the candidates in msg, which holds
        /// message indices or "". An empty msg skips the check; otherwise bit 1 of the result is
        /// set when nothing matches. With compare_rxmsg_header 0 the ID is only read and returned,
        /// and a timeout is reported as "Message not received".
        /// </summary>
        public uint rx_msg_header(ArrayList msg, ref uint received_msg_id, devstruct dev,  double time_out = 10000, uint tag_no_change = 1, uint check_rx_done_flag = 1, uint compare_rxmsg_header = 1){

            double time_start = get_time_ms(dev,REAL_TIME_ADDR);
            uint result=0;
            uint wrong_msg_header=0;
            // The caller's check_rx_done_flag is always overridden here, so the external rx-done
            // source is never enabled from this method.
            check_rx_done_flag = 0;
            if(msg.Count >= 1 && compare_rxmsg_header != 0){
                wrong_msg_header = 1;
            }

            result = rxmsg_header_received_irq( msg, dev, time_out, 1, check_rx_done_flag, wrong_msg_header);
            
            // Any timeout, disconnect or rx-done error returns before the ID is read, so
            // received_msg_id is left unchanged.
            if(result != 0) return result;
            //--------

            if(g_verbose > 1){
                print_log(string.Format("{3,-4}({0}ms){1}({2:X}))\r\n",get_time_ms(dev,REAL_TIME_ADDR),MethodInfo.GetCurrentMethod().Name,dev.regbase,""));
            }
            //received_msg_header
            if(RXMSGID_BUF_USE != 0){
                received_msg_id = FXintf.wregRead(dev.regbase + RXMSGID_BUF_DATA_ADDR);
                // tag_no_change = 1 leaves the buffered ID in place so a later call can read the
                // same header again.
                if(tag_no_change == 0){
                    rx_msg_header_clear(dev);
                }
            }else{
                if(tag_no_change == 1){
                    // The separate read address returns the ID without clearing it, while a read
                    // of RXMSG_RADDR clears it (see rx_msg_header_clear).
                    received_msg_id = FXintf.wregRead(dev.regbase + RXMSG_RADDR_WT_TAGCHANGE) & 0xff;
                }else{
                    received_msg_id = FXintf.wregRead(dev.regbase + RXMSG_RADDR) & 0xff;
                }
            }
            
            for (int i=0; i < msg.Count; i++){
                if ( msg[i] != ""){
                    // Index 0 is never a match, even when it is listed.
                    if ((Convert.ToInt32( msg[i]) != 0)  && (msg_id[Convert.ToInt32( msg[i])] == received_msg_id)){
                        wrong_msg_header = 0;
                        break;
                    }
                }
            }
            
            if(wrong_msg_header != 0){
                result |= 2;
                print_result(string.Format("Error: expected_msg_name({0}",msg[0] == ""? "null": msg_name_by_ID[Convert.ToInt32(msg[0])]));
                for (int i=1; i< msg.Count;i++){
                    print_result(string.Format(",{0}",msg[i] == ""? "null": msg_name_by_ID[Convert.ToInt32( msg[i])]));
                }
                print_result(string.Format("),"));

                // IDs of 21 and above fall outside msg_name_by_ID, so they are reported as unknown
                // and never used as an index.
                if (received_msg_id >= 21) {
                    print_result(string.Format("UNKNOWN message)\r\n"));
                    return result;
                }

                if (msg_name_by_ID[received_msg_id] != "")
                    print_result(string.Format("received_msg_name({0})\r\n",msg_name_by_ID[received_msg_id]));	//received_msg_name
                else
                    print_result(string.Format("received_msg_id({0})\r\n",received_msg_id));					//received_msg_id
            }
            return result;
        }
        
        /// <summary>
        /// Busy-waits until the receive buffer at MSG_REGBASE_ADDR[msg_addr_indx] holds at least
        /// size entries, using only the low 16 bits of the count. It does not stop on disconnect.
        /// </summary>
        public uint rx_msg_payload(devstruct dev, uint size, uint msg_addr_indx){
            uint msg_base_addr = dev.regbase + MSG_REGBASE_ADDR[msg_addr_indx];
            uint rx_buf_cnt;
            double time_start = get_time_ms(dev,REAL_TIME_ADDR);
            while(true){
                rx_buf_cnt = FXintf.wregRead(msg_base_addr) & 0xffff;
                if(rx_buf_cnt >= size) break;
                if(get_time_ms(dev,REAL_TIME_ADDR) - time_start > g_ddc_time_out && g_ddc_time_out!=0){
                    print_result(string.Format("Error: (Time out) rx_msg_payload\r\n"));
                    return Error_msg_payload | Error_ddc_time_out;
                }
            }
            
            return 0;
        }
        
        public uint rx_msg_header_clear(devstruct dev){
            if(RXMSGID_BUF_USE != 0){
				FXintf.wregWrite(dev.regbase + RXMSGID_BUF_DATA_ADDR, 0); //clear RxMsgID
            }else{
                // The read itself clears the ID, so the value is thrown away.
                FXintf.wregRead(dev.regbase + RXMSG_RADDR); //clear RxMsgID
            }
            return 0;
        }		

        /// <summary>
        /// With the ID buffer in use this returns its entry count; otherwise it returns the 0/1
        /// received status bit.
        /// </summary>
        public uint check_rx_msg_header_received(devstruct dev){
            if(RXMSGID_BUF_USE != 0){
                return FXintf.wregRead(dev.regbase + RXMSGID_BUF_SIZE_ADDR);
            }else{
                return (FXintf.wregRead(dev.regbase + S_RADDR) >> SR_RXMSG_RECEIVED) & 1;
            }
        }

        private uint rxmsg_header_received_irq(ArrayList msg, devstruct dev, double time_out, uint hdmi_discon_en, uint check_rx_done_flag, uint compare_rxmsg_header)
        {
            // Bit 31 marks the word as parameters, and bits 0..26 hold the timeout in 1/16 ms
            // ticks: 10000 ms gives 160000. Bits 28, 29 and 30 enable the timeout, disconnect and
            // external rx-done sources.
            uint set_time_out = 0x80000000 | ((uint)(time_out*16) & 0x7ffffff);
            uint result =0;
            uint finish = 0;
            
            if (time_out > 0) {
                set_time_out |= (1u << 28);
            }
            if (hdmi_discon_en > 0) {
                set_time_out |= (1u << 29);
            }
            if (check_rx_done_flag > 0) {
                set_time_out |= (1u << 30);
            }

            // The same register is used to write these parameters, to read the received ID in
            // rx_msg_header, and to clear the ID.
            FXintf.wregWrite(dev.regbase + RXMSGID_BUF_DATA_ADDR, set_time_out); // Set Parameters

            // Polls until the hardware reports a buffered header (non-zero size) or one of the
            // interrupt bits ends the wait.
            while(finish ==0){ 
                ulong irq_value = FXintf.interruptRead();
                finish = FXintf.wregRead(dev.regbase + RXMSGID_BUF_SIZE_ADDR);
                // Interrupt bits are checked in the order 31, 28, 29, 30, so if several are set
                // only the first one decides the result.
                if(((irq_value>>31) & 1) == 1){ //0
                    print_log(string.Format("(rxstatus): REAUTH_REQ flag asserted\r\n"));
                    result = Error_hdmi_disconnected;
                    finish = 1;
                }else if(((irq_value>>28) & 1) == 1){ //1
                    if (compare_rxmsg_header > 0) {
                        print_result(string.Format("Error(rxmsg_header): (Time out) rxmsg_header({0}", msg[0]));
                        for (int i = 1; i < msg.Count; i++) {
                            print_result(string.Format(",{0}", msg[i]));
                        }
                        print_result(string.Format(") not received in {0}ms\r\n", time_out));
                    } else {
                        print_result(string.Format("Error(rxmsg_header): Message not received in {0}ms\r\n", time_out));
                    }
                    result = Error_msg_header;
                    finish = 1;
                }else if(((irq_value>>29) & 1) == 1){ //2
                    print_log(string.Format("(rxmsg_header): HDMI link disconnected\r\n"));
                    // A disconnect ends the wait only for devices other than the sink; for the
                    // sink the loop keeps polling.
                    if (dev.DevName != sink.DevName) {
                        result = Error_hdmi_disconnected;
                        finish = 1;
                    }
                }else if(((irq_value>>30) & 1) == 1){//3
                    print_log(string.Format("(rxmsg_header): External Rx done flag asserted\r\n"));
                    result = Error_rx_done_flag;
                    finish = 1;
                }
            }

            // Restore - Disalbe time out
            FXintf.wregWrite(dev.regbase + RXMSGID_BUF_DATA_ADDR, 0x88000000);
            
            return result;
        }
        
        public uint rx_msg_buf_init(devstruct dev){
            if(g_verbose != 0){
                print_log(string.Format("{2,-4}{0} {1}\r\n", dev.DevName, MethodInfo.GetCurrentMethod().Name,""));
            }
            FXintf.wregWrite(dev.regbase + RXMSGID_BUF_SIZE_ADDR, 0);//clear RxMsgID
            return 0;
        }

        public uint wait_key_in(){
            return 0;
        }
//		
//============================================================================================
//program_download
//

        public uint program_download(){
            return 0;
        }
//		
//============================================================================================
//mem_test
//
        public uint program_download_core(devstruct dev){
            return 0;
        }
        public uint mem_test(devstruct dev){
            return 0;
        }
//============================================================================================
//print_result
//============================================================================================
        public uint print_result(string des) {
            // In realtime mode, text held in g_result_buf is written ahead of des. The buffer is
            // emptied once the window or a file has taken it.
            if (g_realtime_log) {
                if (s_logwin != null) {
                    // Invoke blocks until the UI thread appends the text, so calling from the UI
                    // thread itself is fine but output follows the dispatcher's order.
                    s_logwin.Dispatcher.Invoke(DispatcherPriority.DataBind, new Action(() => s_logwin.AppendText(g_result_buf + des)));
                }
                if (RESULT_FILE != null) {
                    RESULT_FILE.Write(g_result_buf + des);
                }
                if (s_logwin != null || RESULT_FILE != null) g_result_buf = "";
            } else {
                // Without realtime logging, all output is held in memory until a later realtime
                // call writes it.
                g_result_buf += des;
            }
            return 0;
        }

        /// <summary>
        /// Every set bit in id prints its own line, so a combined error code lists each cause.
        /// </summary>
        public uint print_error(uint id) {
            if ((id & Error_msg_header)        != 0) print_result("Detect Error_msg_header          \r\n");
            if ((id & Error_msg_payload)       != 0) print_result("Detect Error_msg_payload         \r\n");
            if ((id & Error_ddc_time_out)      != 0) print_result("Detect Error_ddc_time_out        \r\n");
            if ((id & Error_hdmi_disconnected) != 0) print_result("Detect Error_hdmi_disconnected   \r\n");
            if ((id & Error_hdmi_connected)    != 0) print_result("Detect Error_hdmi_connected      \r\n");
            if ((id & Error_rx_done_flag)      != 0) print_result("Detect Error_rx_done_flag        \r\n");
            if ((id & Error_time_check)        != 0) print_result("Detect Error_time_check          \r\n");
            if ((id & Error_sink_test)         != 0) print_result("Detect Error_sink_test           \r\n");
            if ((id & Error_video_running)     != 0) print_result("Detect Error_video_running       \r\n");
            if ((id & Error_hdcp_enable)       != 0) print_result("Detect Error_hdcp_enable         \r\n");
            if ((id & Error_hdcp_disable)      != 0) print_result("Detect Error_hdcp_disable        \r\n");
            if ((id & Error_check_repeater)    != 0) print_result("Detect Error_check_repeater      \r\n");
            if ((id & Error_wait_connected_3C_22) != 0) print_result("Detect Error_wait_connected_3C_22\r\n");
            if ((id & Error_sink_done_reauth)  != 0) print_result("Detect Error_sink_done_reauth    \r\n");
            if ((id & Error_source_test)       != 0) print_result("Detect Error_source_test         \r\n");
            if ((id & Error_undef_RxID)        != 0) print_result("Detect Error_undef_RxID          \r\n");
            if ((id & Error_receive_illegal_msgID) != 0) print_result("Detect Received illegal message  \r\n");
            if ((id & Error_RxInfo)            != 0) print_result("Detect Error_RxInfo  \r\n");
            if ((id & Error_wait_connected_3C_25) != 0) print_result("Detect Error_wait_connected_3C_25  \r\n");
            return 0;
        }
//============================================================================================
//print_log
//============================================================================================
        public void print_log(string des) {            
            if (g_realtime_log) {
                if (s_logwin != null) {
                    s_logwin.Dispatcher.Invoke(DispatcherPriority.DataBind, new Action(() => s_logwin.AppendText(g_result_buf + des)));
                }
                if (LOG_FILE != null) {
                    LOG_FILE.Write(g_result_buf +des);
                }
                if (s_logwin != null || LOG_FILE != null) g_result_buf = "";
            } else {
                g_result_buf += des;
            }
        }
//============================================================================================
//release
//
        public void release(){	
			if (RESULT_FILE != null) {
				RESULT_FILE.Close();
				RESULT_FILE = null;
			}
			if (LOG_FILE != null) {
				LOG_FILE.Close();
				LOG_FILE = null;
			}
        }
//============================================================================================
//SetLogPath

        public void SetLogPath(string path) {
            if (path != null) {
                LogPath = path;
            }
        }
//============================================================================================
//GetLogPath

        public string GetLogPath() {
            return LogPath;
        }
//============================================================================================
//GetLogfileName

        public string GetLogFileName() {
            return LogfileName;
        }

        public string GetCfgPath()
        {
            return CfgPath;
        }
//============================================================================================
//createlogfile

        public void createlogfile(string name){
            //PathToLogFile contains the name of LOG file including the full path
			string PathToLogFile = null;
			
			// Closes the old writer before a new one replaces it; since LOG_FILE and RESULT_FILE
			// share one writer, both are closed together.
			release();

			if (name != null) LogfileName = name;
			if (LogPath != null) PathToLogFile = LogPath + "\\" + LogDir;
			// When LogPath is null, PathToLogFile is still null here.
			if (!Directory.Exists(PathToLogFile)) {
				Directory.CreateDirectory(PathToLogFile);
			}
			PathToLogFile = PathToLogFile + "\\" + LogfileName;
			RESULT_FILE = new StreamWriter(PathToLogFile, false);
			RESULT_FILE.AutoFlush = true;
			// Results and log go to the same file, and AutoFlush keeps its contents current if the
			// program stops.
			LOG_FILE = RESULT_FILE;
        }

        public void SetCompanyName(string name) {
            if (name != null) {
                g_CompanyName = name;
            }
        }
        public string GetCompanyName() {
            return g_CompanyName;
        }
        public void SetDeviceType(string type) {
            if (type != null) {
                g_DeviceType = type;
            }
        }
        public string GetDeviceType() {
            return g_DeviceType;
        }
        public void SetProductModelNumber(string productmodel) {
            if (productmodel != null) {
                g_ProductModelNumber = productmodel;
            }
        }
        public string GetProductModelNumber() {
            return g_ProductModelNumber;
        }
        public void SetProductDescription(string productdesc) {
            if (productdesc != null) {
                g_ProductDescription = productdesc;
            }
        }
        public string GetProductDescription() {
            return g_ProductDescription;
        }
        public void SetSWFWRevision(string swfwrevision) {
            if (swfwrevision != null) {
                g_FWSWRevision = swfwrevision;
            }
        }
        public string GetSWFWRevision() {
            return g_FWSWRevision;
        }
        public void SetCheckingVideo(bool bCheckingVideo) {
            g_CheckingVideo = bCheckingVideo;
        }
        public bool GetCheckingVideo() {
            return g_CheckingVideo;
        }
		
        public uint RegWrite(uint regAddr, uint regVal) {
            return FXintf.wregWrite(regAddr, regVal);
        }
        
        public uint msg_trig_init(devstruct dev){
            print_log(string.Format("{2,-4}{0}({1})\r\n",MethodInfo.GetCurrentMethod().Name, dev.DevName,""));
            
            // Pulses the trigger-init bit high and then low so the capture logic restarts; both
            // writes are needed.
            FXintf.wregWrite(dev.regbase + C_RADDR, SET | (1u << CR_MSG_TRIG_INIT));
            FXintf.wregWrite(dev.regbase + C_RADDR, RESET | (1u << CR_MSG_TRIG_INIT));

            g_MsgLine = 0;
            if (g_mode == "source") 
                g_bMsgDump = true;
            else
                g_bMsgDump = false;

            // The 21 queues match the 21 message IDs below 21 used in rx_msg_header.
            for (int cnt = 0; cnt < 21; cnt++) {
                msgLineQueue[cnt].Clear();
            }
            return 0;
        }
        
        public uint msg_trig_size(devstruct dev){
            uint size=0;
            size = FXintf.wregRead(dev.regbase + MSG_TRIG_SIZE);
            return size;
        }
        
        public uint msg_trig_dump(devstruct dev,uint print_num=16){
            print_log(string.Format("{2,-4}{0}({1})\r\n",MethodInfo.GetCurrentMethod().Name, dev.DevName,""));
            uint buf_size, data ;
            uint indx = 0;
            uint line_cnt = 0;
            string parseStr = "";
            uint HdcpMsgLine = 0;
            uint intervalCnt = 0;
            buf_size = msg_trig_size(dev);

            print_log(string.Format("-- =================================================\r\n"));
            print_log(string.Format("-- {0}: Start Trigger buf dump({1})\r\n",dev.DevName,buf_size));
            print_log(g_ConfigureInfo);
            print_log(string.Format("-- =================================================\r\n"));

            
            
            // Automatic clearing is disabled during the dump so the size and entries do not change
            // while they are being read, and it is enabled again at the end.
            FXintf.wregWrite(dev.regbase + C_RADDR, RESET | (1u << TRIG_AUTO_CLEAR_EN));
            do {
                for(indx=0; indx < buf_size; indx++){
                    // Each zero write advances the capture buffer, and the read that follows
                    // returns the next entry.
                    FXintf.wregWrite(dev.regbase + MSG_TRIG_DATA, 0);
                    data = FXintf.wregRead(dev.regbase + MSG_TRIG_DATA);
                    print_log(string.Format("({0:x4}) ", data));
                    HdcpMsgLine++;
                }
                
                // Setting the count to 0 makes the do-while run exactly once.
                buf_size = 0;
            } while (buf_size != 0) ;

            if (HdcpMsgLine != 0) {
                print_log(string.Format("({0})\r\n{1}\r\n", intervalCnt, parseStr));
                intervalCnt = 0;
                parseStr = "";
                HdcpMsgLine = 0;
            }
            
            FXintf.wregWrite(dev.regbase + C_RADDR, SET | (1u << TRIG_AUTO_CLEAR_EN));
            print_log(string.Format("-- =================================================\r\n"));
            print_log(string.Format("-- {0}: End Trigger buf dump\r\n",dev.DevName));
            print_log(string.Format("-- =================================================\r\n"));

            // line_cnt is never incremented, so the return value is always 0.
            return line_cnt;
        }
        
        public uint trig_ddc(devstruct dev, uint ddc_addr){
            print_log(string.Format("{2,-4}{0}::{1:x}\r\n",MethodInfo.GetCurrentMethod().Name, dev.regbase,""));

            FXintf.wregWrite(dev.regbase + TRIG_DDC_ADDR, ddc_addr);

            return 0;
        }
        
        /// <summary>
        /// Toggles hot-plug cnt times, high then low, and each level waits for the encryption
        /// status to settle first. The encryption state is carried from one call to the next.
        /// </summary>
        public uint hpd(devstruct dev,uint cnt=10,uint cpcheck_cnt =4000){
            uint HDCP_Encrypt_pre = 0; 
            for(int i = 0 ; i < cnt ; i++){
                HDCP_Encrypt_pre = hpd_core(dev, SET, HDCP_Encrypt_pre, cpcheck_cnt);
                HDCP_Encrypt_pre = hpd_core(dev, RESET, HDCP_Encrypt_pre, cpcheck_cnt);
            }
            return 0;
	}
        
        private uint hpd_core(devstruct dev,uint hpd, uint pre_hdcp, uint cpcheck_cnt = 4000) {
            uint step = 0;
            uint present_hdcp;
            // Samples the encrypt bit cpcheck_cnt times; the loop has no time base, so its length
            // depends on the register read speed.
            for(int i = 0 ; i < cpcheck_cnt ; i++){
                present_hdcp = (FXintf.wregRead(dev.regbase + S_RADDR) >> SR_HDCP_ENCRYPT_EN) & 0x1;
                if (pre_hdcp != present_hdcp) {
                    pre_hdcp = present_hdcp;
                    print_log(String.Format("HDCP Encryption {0}\r\n",(present_hdcp==1)?"Enable":"Disable"));
                    // The post-increment compares the count before it is raised, so the early
                    // return happens on the third change, with step equal to 3.
                    if (step++ > 1) {
                        print_log(String.Format("HDCP Encryption is changed more than one time({0})\r\n", step));
                        // The early return skips the HPD write and returns 0 as the previous
                        // encryption state.
                        return 0;
                    }
                }
            }
            if (step == 0) print_log("HDCP Encryption is not changed at all\n");

            // HPD is always driven on the sink device, whatever dev is, while encryption is
            // sampled on dev.
            FXintf.wregWrite(sink.regbase + C_RADDR,hpd | (1u << CR_HDMI_CONNECTED));
            print_log(String.Format("HPD {0}\r\n",(hpd == SET)?"High":"Low"));
            return pre_hdcp;
        }

        /// <summary>
        /// Prints one payload byte of a captured message. When payload_cnt reaches a field's start
        /// offset, the field label is printed first; at a field's last byte the line is ended.
        /// Decoded fields are appended to parseStr.
        /// </summary>
        public uint msg_trig_dump_parser(uint msg_header, uint payload_cnt, ref uint print_line_cnt, uint data, ref string parseStr, ref byte[] DataBuf, ref uint BufIndx) {
           	uint return_cnt = 0;

            uint select = msg_header;
            switch(select){
            case 0x02: //msg name AKE_Init
                        if(payload_cnt == 0) print_log("  Rtx:\r\n    ");
                else if(payload_cnt == 7){return_cnt = 1;}
                else if(payload_cnt == 8) print_log("  TxCaps:\r\n    ");
		break;
            case 0x03: //msg name AKE_Send_Cert
                        if(payload_cnt ==     0) print_log("  Receiver ID:\r\n    ");
                else if(payload_cnt ==     4){return_cnt = 1;}
                else if(payload_cnt ==     5) print_log("  Receiver Public Key:\r\n    ");
                else if(payload_cnt ==   135){return_cnt = 1;}
                else if(payload_cnt ==   136) print_log("  Reserved:\r\n    ");
                else if(payload_cnt ==   137){return_cnt = 1;}
                else if(payload_cnt ==   138) print_log("  DCP LLC Signature:\r\n    ");
                else if(payload_cnt ==   521){return_cnt = 1;}
                else if(payload_cnt ==   522) print_log("  Rrx:\r\n    ");
                else if(payload_cnt ==   529){return_cnt = 1;}
                else if(payload_cnt ==   530) {
                    print_log("  RxCaps:\r\n    ");
                    parseStr += string.Format("\r\nVersion: {0}\r\n", (data & 0xff)); }
                else if(payload_cnt ==   532) {
                    if((data & 0x1)==0x1)
                        parseStr += string.Format("Downstream is a Repeater: Yes\r\n\r\n");
                    else
                        parseStr += string.Format("Downstream is a Repeater: No\r\n\r\n");
			}
		break;
            case 0x04: //msg name AKE_No_Stored_km
                        if(payload_cnt == 0) print_log("  Ekpub_Km:\r\n    ");
		break;
            case 0x05: //msg name AKE_Stored_km
                        if(payload_cnt == 0) print_log("  Ekh_Km:\r\n    ");
                else if(payload_cnt ==    15){return_cnt = 1;}
                else if(payload_cnt ==    16) print_log("  m:\r\n    ");
		break;
            case 0x06: //msg name AKE_Stored_km		
		break;
            case 0x07: //msg name AKE_Send_H_Prime
                        if(payload_cnt == 0) print_log("  H':\r\n    ");
		break;
            case 0x08: //msg name AKE_Send_Pairing_info
                        if(payload_cnt == 0) print_log("  Ekh_Km:\r\n    ");
		break;
            case 0x09: //msg name LC_init
                        if(payload_cnt == 0) print_log("  Rn:\r\n    ");
		break;
            case 0x0a: //msg name LC_send_L_prime
                        if(payload_cnt == 0) print_log("  L':\r\n    ");
		break;
            case 0x0b: //msg name SKE_Send_Eks
                        if(payload_cnt == 0) print_log("  Edkey_Ks:\r\n    ");
                else if(payload_cnt ==    15){return_cnt = 1;}
                else if(payload_cnt ==    16) print_log("  Riv:\r\n    ");
		break;
            case 0x0c: //msg name RepeaterAuth_Send_Ack
                        if(payload_cnt == 0) {
							print_log("  RxInfo:\r\n    ");
							// DataBuf works as a two-entry ring indexed by BufIndx & 1, so the
							// RxInfo high byte is kept until the low byte arrives.
							DataBuf[BufIndx & 0x1] = (byte)(data & 0xff);
							BufIndx++;
						}
				else if(payload_cnt == 0x1) {
					// (BufIndx + 1) & 1 refers to the slot written at payload 0, since BufIndx was
					// advanced once after that write.
					parseStr += string.Format("\r\nDepth: {0}\r\n", (((uint)DataBuf[(BufIndx + 1) & 0x1] >> 1) & 0x7));
					// The device count is 5 bits: bit 0 of the first byte gives the high bit, and
					// the top nibble of the second byte gives the rest. For example 0x01, 0x20
					// gives 18.
					parseStr += string.Format("Device Count: {0}\r\n", ((DataBuf[(BufIndx + 1) & 0x1] & 0x1) << 4) | ((data & 0xf0) >> 4));
					parseStr += string.Format("Max Device Exceeded: {0}\r\n", ((data & 0x8) >> 3));
					parseStr += string.Format("Max Cascade Exceeded: {0}\r\n", ((data & 0x4) >> 2));
					parseStr += string.Format("HDCP2.0 Repeater Downstream: {0}\r\n", ((data & 0x2) >> 1));
					parseStr += string.Format("HDCP1.x Repeater Downstream: {0}\r\n",   (data & 0x1));
					return_cnt = 1;
				} else if(payload_cnt == 0x2) print_log("  seq_num_V:\r\n    ");
                                else if(payload_cnt == 0x4){return_cnt = 1;}
                                else if(payload_cnt == 0x5) print_log("  V':\r\n    ");
                else if(payload_cnt == 0x14){return_cnt = 1;}
                else if(payload_cnt == 0x15) print_log("  Receiver ID List:\r\n    RcvID0: ");
                else if( (payload_cnt >= 0x1A) && (((payload_cnt-0x1A)%5)== 0 )){print_log(string.Format("\r\n    RcvID{0}: ",(payload_cnt-0x15)/5));  print_line_cnt = 0;}
		break;
            case 0x0d: //msg name VPathReq
		break;
            case 0x0e: //msg name RAuthSendRcvIdList
		break;
            case 0x0f: //msg name VpathSendV
                        if(payload_cnt == 0) print_log("  V:\r\n    ");
		break;
            case 0x10: //msg name RAuthSendAck
                        if(     payload_cnt == 0)     print_log("  seq_num_M:\r\n    ");
                else if(payload_cnt == 2){return_cnt = 1;}
                else if(payload_cnt == 3) print_log("  k:\r\n    ");
                else if(payload_cnt == 4){return_cnt = 1;}
                else if(payload_cnt == 5) print_log("  StreamID(1 byte)Type(1 byte):\r\n    ");
		break;
            case 0x11: //msg name RAuthSendM
                        if(payload_cnt == 0) print_log("  M':\r\n    ");
		break;
            case 0x12: //msg name VpathSendContentKey
		break;
            case 0x13: //msg name RAuthStreamMgmt
		break;
            case 0x14: 
		break;
            }

            print_log(string.Format("{0:X2} ",(data&0xff)));
            if(return_cnt != 0){print_log("\r\n");  print_line_cnt = 0;}
            else                                    print_line_cnt++;
            return 0;
        }

        public struct devstruct {
            public string DevName;
            public uint regbase;
            public uint ahb_sel;
            public hdcp2xCAU CAU;
        }
    }
}
