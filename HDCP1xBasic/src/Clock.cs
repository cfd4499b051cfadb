using FXLibrary;

#if HDCP2X
namespace HDCP2xBasic
#else
namespace HDCP1xBasic
#endif
{
    public class Clock
    {
        public FX2intf FXintf;

        //------------------------------
        private uint syn1Port;
        private uint syn2Port;

        private uint CNST_REF_CK_FREQ;
        private uint CNST_MAX_CK_FREQ;
        private uint CNST_OSC_CNT;
        private uint CNST_FREQ_SETTLE;
        private uint CNST_FREQ_MASK;

#if HDCP2X
        private hdcp2xTE_core g_TE_Core = null;
#else
        private hdcp1xTE_core g_TE_Core = null;
#endif

        //=================================
        // Class Constructor/Destructor
        //=================================
#if HDCP2X
        public Clock(FX2intf intf_p, hdcp2xTE_core pParent)
#else
        public Clock(FX2intf intf_p, hdcp1xTE_core pParent)
#endif
        {
            g_TE_Core = pParent;

            //=============================
            // Static variable
            //=============================
            syn1Port            = 0x212;
            syn2Port            = 0x213;

            CNST_REF_CK_FREQ    = 24;
            CNST_MAX_CK_FREQ    = 200;
            CNST_OSC_CNT        = 4096;
            // Top bit of a frequency register marks a settled measurement; the remaining 31 bits
            // hold the count.
            CNST_FREQ_SETTLE    = (1U<<31);
            CNST_FREQ_MASK      = (CNST_FREQ_SETTLE-1);

            //=============================
            // Input Variable 
            //=============================
            FXintf = intf_p;
        }

        /// <summary>
        /// Subtraction-only gcd; returns b when a is 0, and returns a when b is 0 but a is not.
        /// </summary>
        private uint gcd(uint a, uint b)
        {
            if(a==0)
                return b;
            while(b!=0){
                if(a>b)
                    a = a-b;
                else
                    b = b-a;
            }

            return a;
        }

        /// <summary>
        /// Returns 1 and fills Div, LF, PO, P and Q on success, 0 on failure. Div is only written
        /// on the step-1 path or after the LF check passes, so on failure it can keep the caller's
        /// value. The result ratio is F2/F1 with P = F2/2 - 3 and Q = F1 - 2.
        /// </summary>
        public uint pll_PQ(uint input_F, uint output_F, 
            ref uint Div, ref uint LF, ref uint PO, ref uint P, ref uint Q)
        {
            uint F1 = input_F;
            uint F2 = output_F;
            uint Factor;

            //============================
            // Step 1. X<16, 16<=X.  LIMIT: (X > 16)
            //============================
            if (F2 < 16)
            {   // Within minimum frequency range of 24 MHz input oscillator
                // Pulls a requested output below 16 up into range: Div is the smallest integer
                // that makes F2 exceed 16, e.g. F2=9 gives Div=2 and F2=18. A requested output of
                // zero divides by zero here.
                Div = (16 / F2) + 1;  // Find the multiple of oscillator freq
                F2 *= Div;      // Boost frequency to > 16 range to meet VCO requirment
                F1 *= Div;      // Adjust F1 by same multiplier
            }

            //============================
            // Step 2. ratio F1/F2 < 1
            //============================
            Factor = gcd(F2, F1);
            // Reducing F2/F1 by their gcd keeps the ratio while making P and Q as small as
            // possible, e.g. 24000/148500 reduces to 160/99.
            F2 /= Factor;
            F1 /= Factor;

            // After reduction the numerator can drop below 16 again, so it is scaled up once more
            // by the same rule as step 1.
            if (F2 < 16)
            {   // Reduced ratio fell below the minimum range again
                Factor = (16 / F2) + 1;
                F2 *= Factor;
                F1 *= Factor;
            }
    
            //============================
            // Step 3. Set the LoopFilter(PO, LF)
            // 16 <= F2 <= 1600
            //============================
            // Within VCO frequency ranges with output PO=0
            if ((F2 >= 16) && (F2 <= 231))          LF = 0;
            else if ((F2 >= 232) && (F2 <= 626))    LF = 1;
            else if ((F2 >= 627) && (F2 <= 834))    LF = 2;
            else if ((F2 >= 835) && (F2 <= 1043))   LF = 3;
            else if ((F2 >= 1044) && (F2 <= 1600))  LF = 4;
            else
            {   // Shouldn't really occur due to VCO range limits otherwise.
                g_TE_Core.print_log(string.Format("Error: Can't make Pixel clock.(Pt:{0}, Qt:{1})", F2, F1));
                return 0; // Error: can't make dot clock
            }

            //============================
            // Step 4. Output (PO, P, Q)
            //============================
            // Boost F2 clock with divider NOT > 200/24
            Div = CNST_MAX_CK_FREQ / ((CNST_REF_CK_FREQ * F2) / F1);     //Step 4.
            // A zero divider cannot be programmed, so at least 1 is used.
            if (Div == 0) Div = 1;

            F2 *= Div;

            //============================
            // Step 4.3 Output (PO, P, Q) 
            //============================
            PO =	F2 % 2;
            P  =	((F2 / 2) - 3) ;

            // P is unsigned, so F2 below 6 would wrap to a huge value and fail here as well.
            if (P > 1023)    // (P is 10 bits)
            {   // out of PLL frequency range(423-700 MHz) for frequency 'F2'
                g_TE_Core.print_log(string.Format("Error: Can't make Pixel clock.(P:{0})", P));
                return 0; // Error: can't make dot clock
            }
          
            // F1 below 2 wraps the unsigned subtraction and then fails the 255 check below.
            Q =	(F1 - 2);

            if (Q > 255)   // (Q is 8 bits)
            {   // out of PLL frequency range for frequency 'F1'
                 return 0; // Error: can't make dot clock
            }

            return 1; // Success
        }

        //================================================================
        //  clockSyncSet
        //================================================================
        public void clockSyncSet(uint synPort, uint clka, uint clkb, uint clkc)
        {
            uint Div = 0;
            uint Div1 = 0;
            uint Div2 = 0;

            uint  LF = 0;
            uint PO = 0;
            uint P = 0;
            uint Q = 0;
            
            byte[] D = new byte[10];
            uint numOfBytes = 1;

            // D is all zeros here, so these first writes load 0 into the three output registers
            // before the PLLs are reprogrammed.
            FXintf.i2c_write(synPort, 0xD2, 0x08, D, numOfBytes); // Out1_CLK_EN_Z
            FXintf.i2c_write(synPort, 0xD2, 0x0A, D, numOfBytes); //Set Out2_CLK_EN_Z
            FXintf.i2c_write(synPort, 0xD2, 0x0C, D, numOfBytes); //Set Out3_CLK_EN_Z

            // The reference is passed as 24*1000 = 24000, so clka, clkb and clkc must be in the
            // same thousandth-of-reference units.
            if (pll_PQ((CNST_REF_CK_FREQ * 1000), clka, ref Div, ref LF, ref PO, ref P, ref Q) == 0)
                g_TE_Core.print_result(string.Format("Failed Syn1 CLKA PLL set!!!"));
            else
            {
                // Three-byte PLL word: Q, low 8 bits of P, then bit 6 set with LF in bits 3-5, PO
                // in bit 2 and the top 2 bits of P.
                D[0] = (byte)Q;
                D[1] = (byte)(P & 0x00FF);
                D[2] = (byte)(0x40 | (LF<<3) | (PO<<2) | ((P>>8)&0x03));
                numOfBytes = 3;
                // The same CLKA word is written to all eight register groups from 0x40 to 0x55,
                // three bytes apart.
                FXintf.i2c_write(synPort, 0xD2, 0x40, D, numOfBytes);
                FXintf.i2c_write(synPort, 0xD2, 0x43, D, numOfBytes);
                FXintf.i2c_write(synPort, 0xD2, 0x46, D, numOfBytes);
                FXintf.i2c_write(synPort, 0xD2, 0x49, D, numOfBytes);
                FXintf.i2c_write(synPort, 0xD2, 0x4C, D, numOfBytes);
                FXintf.i2c_write(synPort, 0xD2, 0x4F, D, numOfBytes);
                FXintf.i2c_write(synPort, 0xD2, 0x52, D, numOfBytes);
                FXintf.i2c_write(synPort, 0xD2, 0x55, D, numOfBytes);
  

                //-----------------------
                //  Set the CLK2 Freq.
                //-----------------------
                if (pll_PQ((CNST_REF_CK_FREQ * 1000), clkb, ref Div1, ref LF, ref PO, ref P, ref Q) == 0)
                    g_TE_Core.print_result(string.Format("Failed Syn1 CLKB PLL set!!!"));
                else
                {
                    D[0] = (byte)Q;
                    D[1] = (byte)(P & 0x00FF);
                    D[2] = (byte)(0x40 | (LF << 3) | (PO << 2) | ((P >> 8) & 0x03));
                    numOfBytes = 3;
                    FXintf.i2c_write(synPort, 0xD2, 0x11, D, numOfBytes);	//PLLCLKOUT_3

                    //-----------------------
                    //  Set the CLK3 Freq.
                    //-----------------------
                    if (pll_PQ((CNST_REF_CK_FREQ * 1000), clkc, ref Div2, ref LF, ref PO, ref P, ref Q) == 0)
                        g_TE_Core.print_result(string.Format("Failed Syn1 CLKC PLL set!!!"));
                    else
                    {
                        D[0] = (byte)Q;
                        D[1] = (byte)(P & 0x00FF);
                        D[2] = (byte)(0x40 | (LF << 3) | (PO << 2) | ((P >> 8) & 0x03));

                        numOfBytes = 3;
                        FXintf.i2c_write(synPort, 0xD2, 0x14, D, numOfBytes);         //PLLOSCINOUT_3

                        D[0] = 0x39;
                        D[1] = (byte)0x08;

                        numOfBytes = 2;

                        FXintf.i2c_write(synPort, 0xD2, 0x0E, D, numOfBytes);  //CLK_DIV_CTRL

                        //-----------------------
                        // PLL and Clock Divider
                        //-----------------------
                        numOfBytes = 1;

                        // Only the low 8 bits of each divider are sent.
                        D[0] = (byte)Div;
                        FXintf.i2c_write(synPort, 0xD2, 0x08, D, numOfBytes); // Out1_DIV

                        D[0] = (byte)Div1;
                        FXintf.i2c_write(synPort, 0xD2, 0x0A, D, numOfBytes); //Set Out2_DIV

                        D[0] = (byte)Div2;
                        FXintf.i2c_write(synPort, 0xD2, 0x0C, D, numOfBytes); //Set Out3_DIV
                    }

                }
            }
        }


        /// <summary>
        /// Programs synthesizer 1 and then synthesizer 2, each with its own three requested
        /// frequencies.
        /// </summary>
        public void clockSet(uint clk1a, uint clk1b, uint clk1c, uint clk2a, uint clk2b, uint clk2c)
        {
            clockSyncSet(syn1Port, clk1a, clk1b, clk1c);
            clockSyncSet(syn2Port, clk2a, clk2b, clk2c);
        }

        public void ClockCheck()
        {
            string Freq0 = GetClockFreq(536);
            string Freq1 = GetClockFreq(537);
            string Freq2 = GetClockFreq(33536);
            string Freq3 = GetClockFreq(538);
            string Freq4 = GetClockFreq(539);
            string Freq5 = GetClockFreq(33537);

            string Freq6 = GetClockFreq(33538);
            string Freq7 = GetClockFreq(33539);

            string HDMI0 = GetClockFreq(555);
            string HDMI1 = GetClockFreq(556);
            string HDMI2 = GetClockFreq(557);
            string HDMI3 = GetClockFreq(558);

            
            g_TE_Core.print_result(string.Format("-- Clock Information =================================================\r\n"));
            g_TE_Core.print_result(string.Format("-- HDMI Sub : (Rx){0}, (Tx){1}\r\n", Freq6, Freq7));
            g_TE_Core.print_result(string.Format("-- HDMI Side: (0){0}, (1){1}, (2){2}, (3){3}\r\n", HDMI0, HDMI1, HDMI2, HDMI3));
            g_TE_Core.print_result(string.Format("-- CLKA: {0}MHz, {1}MHz\r\n", Freq0, Freq3));
            g_TE_Core.print_result(string.Format("-- CLKB: {0}MHz, {1}MHz\r\n", Freq1, Freq4));
            g_TE_Core.print_result(string.Format("-- CLKC: {0}MHz, {1}MHz\r\n", Freq2, Freq5));
            g_TE_Core.print_result(string.Format("-- Clock Information =================================================\r\n"));
        }

        /// <summary>
        /// Returns the frequency as text, or "UnLock" when the settle bit is clear. Example: count
        /// 4095 gives 24*4096/4096 = 24. The arithmetic is unsigned integer math, so the result is
        /// truncated before it is stored in the float.
        /// </summary>
        public string GetClockFreq(uint faddr)
        {
            uint data = 0;
            float freq = 0;

            data = FXintf.wregRead(faddr);
            if ((data & CNST_FREQ_SETTLE) == CNST_FREQ_SETTLE)
            {
                data &= CNST_FREQ_MASK;
                freq = (CNST_REF_CK_FREQ * (data+1)) / CNST_OSC_CNT;
                return string.Format("{0}", freq);
            }
            else
                return "UnLock";
        }

    }
}
