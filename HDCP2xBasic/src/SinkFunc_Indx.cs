/*
 * Numbers the TE sink steps by declaration order from 0; TE_CallSinkFunc casts its uint index to
 * this enum and returns 1 for any number with no matching case.
 */
namespace HDCP2xBasic
{
    /// <summary>
    /// Function indexes of the TE sink (TE_CallSinkFunc) for the HDCP 2.x transmitter tests.
    /// </summary>
    public enum SinkFunc_Indx
    {
        /// <summary>
        /// Inserting a member shifts every later number, so raw indexes would reach another step.
        /// </summary>
        Rx_Initialize,
        Rx_Process_Main,
        Rx_Test_1A_01,
        Rx_Test_1A_02,
        Rx_Test_1A_03,
        Rx_Test_1A_04,
        Rx_Test_1A_05,
        Rx_Test_1A_06,
        Rx_Test_1A_07,
        Rx_Test_1A_08,
        Rx_Test_1A_09,
        Rx_Test_1A_11T1,
        Rx_Test_1A_11T2,
        Rx_Test_1A_11T3,
        Rx_Test_1A_12,
        Rx_Test_1A_13T1,
        Rx_Test_1A_13T2,
        Rx_Test_1B_01,
        Rx_Test_1B_02,
        Rx_Test_1B_03,
        Rx_Test_1B_04,
        Rx_Test_1B_05,
        Rx_Test_1B_06,
        Rx_Test_1B_07,
        Rx_Test_1B_08,
        Rx_Test_1B_09,
        Rx_Test_1B_10T0,
        Rx_Test_1B_10T1
    }
}
