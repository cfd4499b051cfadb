using System;

namespace HDCP2xBasic
{
    /// <summary>
    /// Members that 003 and the 2.x modules call whose bodies are not written yet (the AKE and LC
    /// messages, the message and cipher helpers, the sink test steps and the dispatchers).
    /// </summary>
    public partial class hdcp2xTE_core
    {
        public uint AKE_Init(string dir, devstruct dev, uint time = 0) { throw new NotImplementedException("AKE_Init"); }
        public uint AKE_Send_Cert(string dir, devstruct dev, uint time = 0) { throw new NotImplementedException("AKE_Send_Cert"); }
        public uint AKE_No_Stored_km(string dir, devstruct dev, uint time = 0) { throw new NotImplementedException("AKE_No_Stored_km"); }
        public uint AKE_Stored_km(string dir, devstruct dev, uint time = 0) { throw new NotImplementedException("AKE_Stored_km"); }
        public uint AKE_Send_rrx(string dir, devstruct dev, uint time = 0) { throw new NotImplementedException("AKE_Send_rrx"); }
        public uint AKE_Send_H_prime(string dir, devstruct dev, uint time = 0) { throw new NotImplementedException("AKE_Send_H_prime"); }
        public uint AKE_Send_Pairing_Info(string dir, devstruct dev, uint time = 0) { throw new NotImplementedException("AKE_Send_Pairing_Info"); }
        public uint LC_Init(string dir, devstruct dev, uint time = 0) { throw new NotImplementedException("LC_Init"); }
        public uint LC_Send_L_prime(string dir, devstruct dev, uint time = 0) { throw new NotImplementedException("LC_Send_L_prime"); }
        uint tx_msg_ready_check(devstruct dev) { throw new NotImplementedException("tx_msg_ready_check"); }
        uint titan_configure() { throw new NotImplementedException("titan_configure"); }
        uint dkey_in(devstruct dev, ref byte[] dkey) { throw new NotImplementedException("dkey_in"); }
        uint Set_Ks(devstruct dev, byte[] ks) { throw new NotImplementedException("Set_Ks"); }
        uint Set_Riv(devstruct dev, byte[] riv) { throw new NotImplementedException("Set_Riv"); }

        public uint sink_STEP_1A_01_2(uint first, uint needHDCP_reset) { throw new NotImplementedException("sink_STEP_1A_01_2"); }
        public uint sink_STEP_1A_01_3(uint sub_call) { throw new NotImplementedException("sink_STEP_1A_01_3"); }
        public uint sink_STEP_1A_01_4(uint sub_call, uint check) { throw new NotImplementedException("sink_STEP_1A_01_4"); }
        public uint sink_STEP_1A_01_5(uint sub_call, uint check) { throw new NotImplementedException("sink_STEP_1A_01_5"); }
        public uint sink_STEP_1A_02_1() { throw new NotImplementedException("sink_STEP_1A_02_1"); }
        public uint sink_STEP_1A_08_1() { throw new NotImplementedException("sink_STEP_1A_08_1"); }
        public uint sink_STEP_1A_09_1() { throw new NotImplementedException("sink_STEP_1A_09_1"); }
        public uint sink_STEP_1A_11T1_1() { throw new NotImplementedException("sink_STEP_1A_11T1_1"); }
        public uint sink_STEP_1A_11T2_2() { throw new NotImplementedException("sink_STEP_1A_11T2_2"); }
        public uint sink_STEP_1A_11T3_3() { throw new NotImplementedException("sink_STEP_1A_11T3_3"); }
        public uint sink_STEP_1A_12_1() { throw new NotImplementedException("sink_STEP_1A_12_1"); }
        public uint sink_STEP_1A_13T1_1() { throw new NotImplementedException("sink_STEP_1A_13T1_1"); }
        public uint sink_STEP_1A_13T2_3() { throw new NotImplementedException("sink_STEP_1A_13T2_3"); }

        public uint TE_CallSinkFunc(uint funcIndx, string excel_file_name, uint otp_num = 0, uint init_call = 1) { throw new NotImplementedException("TE_CallSinkFunc"); }
        public uint TE_CallSourceFunc(uint funcIndx, string dir, devstruct dev, uint timeOut) { throw new NotImplementedException("TE_CallSourceFunc"); }
        public uint TE_CallRepeaterSinkFunc(uint funcIndx, string excel_file_name, uint otp_num = 0, uint init_call = 1) { throw new NotImplementedException("TE_CallRepeaterSinkFunc"); }
    }
}
