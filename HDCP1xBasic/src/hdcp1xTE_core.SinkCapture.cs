using System;
using FXLibrary;

namespace HDCP1xBasic
{
    public partial class hdcp1xTE_core
    {
        uint lastDdcOffset;

        #region configuration (called by the modules)
        /// <summary>
        /// Sets the TX/RX lanes for g_DEVICE and g_mode and initialises both engines.
        /// </summary>
        public uint TE_configure(uint config = 1)
        {
            if (config != 0)
            {
                interface_set();
                TE_init(source);
                TE_init(sink);
            }
            return 0;
        }

        public void Set_DEVICE(uint device) { g_DEVICE = ((_E_devName)device).ToString(); }
        public void Set_Max_KSV(uint max_ksv) { g_max_ksv = max_ksv; }
        public void Set_Monitor_Pattern(uint pattern) { g_Monitor_Pattern = pattern; }
        public void Set_Cp_Edid_Hpd(uint cp_edid_hpd) { g_cp_edid_hpd = cp_edid_hpd; }
        public void Set_Sink_1_1_Feature_Supported(uint supported) { g_sink_1_1_feature_supported = supported; }
        public void Set_Sink_Manual_HPD_Supported(uint supported) { g_sink_manual_hpd_supported = supported; }
        #endregion

        #region TE check
        /// <summary>
        /// Core check after the clock check: prints the control and status word of each engine and,
        /// with core_check set, runs the engine memory test.
        /// </summary>
        uint check(uint core_check)
        {
            uint error = 0;
            foreach (devstruct dev in new devstruct[] { source, sink })
            {
                print_result(string.Format("-- {0}: CR 0x{1:x8}, SR 0x{2:x8}\r\n", dev.DevName, FXintf.wregRead(dev.regbase + C_RADDR), FXintf.wregRead(dev.regbase + S_RADDR)));
                if (core_check != 0) error |= mem_test(dev);
            }
            return error;
        }
        #endregion

        #region sink capture
        uint sink_WregWriteBit(uint RegAddr, uint RegBitMask, uint RegVal, uint reTryTimes = 3)
        {
            uint regVal = FXintf.wregRead(RegAddr);
            while ((regVal & RegBitMask) != (RegVal & RegBitMask) && reTryTimes-- != 0)
            {
                FXintf.wregWrite(RegAddr, (regVal & (~RegBitMask)) | (RegVal & RegBitMask));
                regVal = FXintf.wregRead(RegAddr);
            }

            if ((regVal & RegBitMask) != (RegVal & RegBitMask))
            {
                print_result(String.Format("{0,-4}Write Reg[0x{1:x}] Mask[0x{2:x}] Val[0x{3:x}] Error\r\n", "", RegAddr, RegBitMask, RegVal & RegBitMask));
                return Error_sink_test;
            }
            return 0;
        }

        /// <summary>
        /// Video status of the sink; the low nibble holds the fault flags, which clear on a written
        /// 1. bClear clears the flags just read.
        /// </summary>
        uint check_status(bool bClear = false)
        {
            uint status = FXintf.wregRead(VideoStatusAddr);
            if (bClear) FXintf.wregWrite(VideoStatusAddr, status);
            return status;
        }

        /// <summary>
        /// Starts a fresh record of the DUT's DDC actions.
        /// </summary>
        void ActionInit()
        {
            FirstActionList.Clear();
            RipCount = 0;
            sink_PreCount = 0;
            PreReadRipValue = 0;
            lastDdcOffset = 0;
            KSVReading = false;
            g_set_ksv_ready_done = false;
        }

        void AddAction(ActionInd ind, ulong time, uint detected_bit = 0)
        {
            FirstActionList.Add((time << 17) | (ulong)ind);
            TE_Status |= detected_bit;
        }

        /// <summary>
        /// Decodes one entry of the RX test engine's DDC event FIFO: the high word holds the HDCP
        /// port offset (bits 31-24) and the data byte (bits 7-0), or one of the engine events 0xE0
        /// DUT video, 0xE1 TE HDMI mode, 0xE2 DUT encryption on, 0xE3 off; the low word is the time
        /// stamp (50 MHz). Completed accesses go to FirstActionList as (time &lt;&lt; 17) | ActionInd.
        /// After the Aksv write the emulated repeater loads V' (wrong V' with bIncorrectVp) and sets
        /// its KSV list READY unless bNeverReady. Consecutive Bcaps polls are recorded one by one
        /// only with bAllPolls. bPrint logs each action with g_verbose &gt; 1.
        /// </summary>
        void ParseAction(uint FifoHigh, uint FifoLow, uint bAllPolls = 0, uint bNeverReady = 0, uint bIncorrectVp = 0, bool bPrint = true)
        {
            uint offset = FifoHigh >> 24;
            ulong data = FifoHigh & 0xFF;
            ulong time = FifoLow;
            int count = FirstActionList.Count;

            if (offset == 0x40)
            {
                ReadBcapsTime = time;
                ReadBcapsValue = data;
                if (bAllPolls != 0 || count == 0 || (Convert.ToUInt64(FirstActionList[count - 1]) & 0x1ffff) != (ulong)ActionInd.ReadBcapsInd)
                    AddAction(ActionInd.ReadBcapsInd, time, ReadBcapsDetected_Bit);
            }
            else if (offset == 0x41 || offset == 0x42)
            {
                ReadBstatusValue = (offset == 0x41) ? data : (ReadBstatusValue & 0xFF) | (data << 8);
                if (offset == 0x42)
                {
                    ReadBstatusTime = time;
                    AddAction(ActionInd.ReadBstatusInd, time, ReadBstatusDetected_Bit);
                }
            }
            else if (offset <= 0x04)
            {
                ReadBksvValue = ((offset == 0) ? 0 : ReadBksvValue) | (data << (int)(8 * offset));
                if (offset == 0x04)
                {
                    ReadBksvTime = time;
                    AddAction(ActionInd.ReadBksvInd, time);
                }
            }
            else if (offset >= 0x10 && offset <= 0x14)
            {
                WriteAksvValue = ((offset == 0x10) ? 0 : WriteAksvValue) | (data << (int)(8 * (offset - 0x10)));
                if (offset == 0x14)
                {
                    PreviousWriteAksvTime = WriteAksvTime;
                    if (WriteAksvTime1stTime == 0) WriteAksvTime1stTime = time;
                    WriteAksvTime = time;
                    KSVReading = false;
                    AddAction(ActionInd.WriteAksvInd, time, WriteAksvDetected_Bit);
                    if (reg_repeater != 0)
                    {
                        ulong bstatus = (reg_casc_exceed << 11) | (reg_depth << 8) | (reg_dev_exceed << 7) | reg_dev_cnt | ((TeHdmiModeValue != 0) ? BSTATUS_HDMI_MODE_MASK : 0);
                        CalcVpH(g_ReceiverID_List, reg_dev_cnt, bstatus, WriteAnValue, WriteAksvValue, bIncorrectVp);
                        if (bNeverReady == 0)
                        {
                            reg_fifo_rdy = 1;
                            FXintf.wregWrite(KsvConfAddr, (reg_casc_exceed << 27) | (reg_depth << 24) | (reg_dev_exceed << 23) | (reg_dev_cnt << 16) | (reg_repeater << 6) | (reg_fifo_rdy << 5));
                            g_set_ksv_ready_done = true;
                        }
                    }
                }
            }
            else if (offset == 0x15)
            {
                WriteAinfoTime = time;
                WriteAinfoValue = data;
                AddAction(ActionInd.WriteAinfoInd, time);
            }
            else if (offset >= 0x18 && offset <= 0x1F)
            {
                WriteAnValue = ((offset == 0x18) ? 0 : WriteAnValue) | (data << (int)(8 * (offset - 0x18)));
                if (offset == 0x1F)
                {
                    WriteAnTime = time;
                    g_WriteAnCount++;
                    AddAction(ActionInd.WriteAnInd, time);
                }
            }
            else if (offset == 0x08 || offset == 0x09)
            {
                ReadRipValue = (offset == 0x08) ? data : (ReadRipValue & 0xFF) | (data << 8);
                // The first Ri' read after an Aksv write is the R0' read.
                if (offset == 0x09 && WriteAksvTime != 0 && ReadR0pTime < WriteAksvTime)
                {
                    PreviousReadR0pTime = ReadR0pTime;
                    if (ReadR0p1stTime == 0) ReadR0p1stTime = time;
                    ReadR0pTime = time;
                    ReadR0pValue = ReadRipValue;
                    AddAction(ActionInd.ReadR0pInd, time, ReadR0pDetected_Bit);
                }
                else if (offset == 0x09)
                {
                    RipCount++;
                    ReadRipTime = time;
                    PreReadRipValue = (uint)ReadRipValue;
                    AddAction(ActionInd.ReadRipInd, time, ReadRipDetected_Bit);
                }
            }
            else if (offset == 0x0A)
            {
                AddAction(ActionInd.ReadPjpInd, time);
            }
            else if (offset == 0x43)
            {
                ReadKSVValue = data;
                if (!KSVReading)
                {
                    KSVReading = true;
                    ReadKSVTime = time;
                    AddAction(ActionInd.ReadKsvFifoInd, time);
                }
            }
            else if (offset >= 0x20 && offset <= 0x33)
            {
                uint word = (offset - 0x20) / 4;
                // A V' read that neither starts at V'H0 nor continues the previous byte reads V' in parts.
                if (offset != 0x20 && offset != lastDdcOffset + 1)
                {
                    ReadPartVpTime = time;
                    AddAction(ActionInd.ReadPartVp, time, ReadPartVpDetected_Bit);
                }
                ulong[] vp = { ReadVpH0Value, ReadVpH1Value, ReadVpH2Value, ReadVpH3Value, ReadVpH4Value };
                vp[word] = (((offset & 3) == 0) ? 0 : vp[word]) | (data << (int)(8 * (offset & 3)));
                ReadVpH0Value = vp[0]; ReadVpH1Value = vp[1]; ReadVpH2Value = vp[2]; ReadVpH3Value = vp[3]; ReadVpH4Value = vp[4];
                if ((offset & 3) == 3)
                {
                    if (word == 0) ReadVpH0Time = time;
                    else if (word == 1) ReadVpH1Time = time;
                    else if (word == 2) ReadVpH2Time = time;
                    else if (word == 3) ReadVpH3Time = time;
                    else ReadVpH4Time = time;
                    AddAction(ActionInd.ReadVpH0Ind + (int)word, time, 1u << ((int)ActionInd.ReadVpH0Ind + (int)word));
                }
            }
            else if (offset == 0xE0)
            {
                DutVideoFlagTime = time;
                DutVideoFlagValue = data;
                AddAction(ActionInd.DutVideoSigInd, time);
            }
            else if (offset == 0xE1)
            {
                TeHdmiModeTime = time;
                TeHdmiModeValue = data;
                AddAction(ActionInd.TeHdmiModeInd, time);
            }
            else if (offset == 0xE2)
            {
                DutEncEnTime = time;
                DutEncEnValue = data;
                AddAction(ActionInd.DutEncEnInd, time);
            }
            else if (offset == 0xE3)
            {
                DutEncDisTime = time;
                AddAction(ActionInd.DutEncDisInd, time);
            }
            lastDdcOffset = offset;

            if (bPrint && g_verbose > 1 && FirstActionList.Count != count)
            {
                print_log(string.Format("{0,-4}{1,12:F3} ms {2}\r\n", "", time / 50000.0, (ActionInd)(Convert.ToUInt64(FirstActionList[FirstActionList.Count - 1]) & 0x1ffff)));
            }
        }

        /// <summary>
        /// Prints the recorded actions of the last AuthCount authentications (each starting at an
        /// AuthInd action; ActionMaxInd = the whole list as one), times in ms from the first StartInd
        /// action (ActionMaxInd = from the first action shown), up to the first StopInd action
        /// after it (ActionMaxInd = to the end).
        /// </summary>
        void DumpAction(uint StartInd, uint StopInd, uint AuthInd, uint AuthCount)
        {
            const uint None = (uint)ActionInd.ActionMaxInd;
            int first = 0;
            if (AuthInd != None)
            {
                uint seen = 0;
                for (first = FirstActionList.Count - 1; first > 0; first--)
                {
                    if ((Convert.ToUInt64(FirstActionList[first]) & 0x1ffff) == AuthInd && ++seen >= AuthCount) break;
                }
            }
            double zero = 0;
            int zeroIndex = -1;
            print_result(string.Format("{0,-4}-- DDC actions ({1}) --\r\n", "", FirstActionList.Count - first));
            for (int i = first; i < FirstActionList.Count; i++)
            {
                ulong action = Convert.ToUInt64(FirstActionList[i]);
                uint ind = (uint)(action & 0x1ffff);
                double time = (action >> 17) / 50000.0;
                if (zeroIndex < 0 && (StartInd == None || ind == StartInd))
                {
                    zeroIndex = i;
                    zero = time;
                }
                print_result(string.Format("{0,-4}{1,4} {2,12:F3} ms  {3}\r\n", "", i, (zeroIndex < 0) ? 0 : time - zero, (ActionInd)ind));
                if (zeroIndex >= 0 && i > zeroIndex && ind == StopInd) break;
            }
        }

        /// <summary>
        /// Timing verdict of a regular sink test over FirstActionList: no run of An writes up to
        /// g_WriteAnMax, at least one authentication, ErrorStep (a *_Detected_Bit) seen, no R0' read
        /// before the Aksv write nor within 100 ms of it (T103).
        /// </summary>
        uint CheckingTiming(uint ErrorStep, uint dev_cnt, bool ReauthExceeded, uint WriteAnCount)
        {
            ulong tsAksv = 0;
            if (ReauthExceeded)
            {
                print_result(string.Format("{0,-4}Error: Reauthentication exceed {1} times!\r\n", "", g_WriteAnMax));
                return Error_sink_test;
            }
            if (WriteAnCount == 0)
            {
                print_result(string.Format("{0,-4}Error: DUT does not start authentication (no An written)!\r\n", ""));
                return Error_sink_test;
            }
            if ((TE_Status & ErrorStep) == 0)
            {
                print_result(string.Format("{0,-4}Error: DUT does not {1}!\r\n", "", (ErrorStep == ReadR0pDetected_Bit) ? "read R0'" : "write Aksv"));
                return Error_sink_test;
            }
            for (int i = 0; i < FirstActionList.Count; i++)
            {
                ulong action = Convert.ToUInt64(FirstActionList[i]);
                if ((action & 0x1ffff) == (ulong)ActionInd.WriteAksvInd)
                {
                    tsAksv = action >> 17;
                }
                else if ((action & 0x1ffff) == (ulong)ActionInd.ReadR0pInd)
                {
                    if (tsAksv == 0)
                    {
                        print_result(string.Format("{0,-4}Error[T103]: DUT Read R0' before writing Aksv!\r\n", ""));
                        return Error_sink_test;
                    }
                    if (((action >> 17) - tsAksv) / 50000 < 100)
                    {
                        print_result(string.Format("{0,-4}Error[T103]: Read R0' less than 100ms reading after Write Aksv!\r\n", ""));
                        return Error_sink_test;
                    }
                }
            }
            return 0;
        }
        #endregion
    }
}
