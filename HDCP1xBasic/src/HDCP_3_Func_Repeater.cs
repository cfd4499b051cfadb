#if HDCP2X
namespace HDCP2xBasic
#else
namespace HDCP1xBasic
#endif
{
	/// <summary>
	/// Function indexes of Repeater, the function indexes for table 4-4 
	/// up functions for the default port( RX, input on the stream manager )  
	/// </summary>
	public enum Repeater_DownFunc_Indx
	{
		// For the down port(TX, output on the stream manager ) functions  page- 131
		RepDown_3A_01,
		/// <summary>
		/// Values are implicit and sequential from zero, so inserting or reordering a member shifts
		/// every later index.
		/// </summary>
		RepDown_3A_02,
		RepDown_3A_03,
		RepDown_3A_04,
		RepDown_3A_05,

		RepDown_3B_01a, //for HDMI start TMDS
		RepDown_3B_01b, //for MHL3 attach DP port

		RepDown_3B_02,
		RepDown_3B_03a, //for HDMI stop TMDS
		RepDown_3B_03b, //for MHL3 detach DP port
		RepDown_3B_04,
		RepDown_3B_05,

		RepDown_3C_I_01a,
		RepDown_3C_I_01b,
		RepDown_3C_I_01c,
		RepDown_3C_I_01d,
		RepDown_3C_I_01e,
		RepDown_3C_I_01f,

		RepDown_3C_I_02,
		RepDown_3C_I_03,
		RepDown_3C_I_04,
		RepDown_3C_I_05,
		RepDown_3C_I_06,
		RepDown_3C_I_07,

		RepDown_3C_II_01a,
		RepDown_3C_II_01b,
		RepDown_3C_II_01c,
		RepDown_3C_II_01d,
		RepDown_3C_II_01e,
		RepDown_3C_II_01f,

		RepDown_3C_II_02a,
		RepDown_3C_II_02b,
		RepDown_3C_II_02c,
		RepDown_3C_II_03a,
		RepDown_3C_II_03b,
		RepDown_3C_II_03c,

		RepDown_3C_II_04a,
		RepDown_3C_II_04b,
		RepDown_3C_II_04c,
		RepDown_3C_II_05,

		RepDown_3C_II_06,
		RepDown_3C_II_07,
		RepDown_3C_II_08,
		/// <summary>
		/// Counting from RepDown_3A_01 = 0, this member is 43, so the table 4-4 steps occupy 0..43.
		/// </summary>
		RepDown_3C_II_09,		//43

		// End of 3.3A table 4-4 TestEquipmentAPI_R

		siderx_info_set,
		reset_side_rx_cr,
		run_sink_repeater,
		side_rx_done,
		sink_hdmi_disconnected,
		set_side_rx_ready,

		sink_begin_test,
#if HDCP2X
		// HDCP 2.x items with no 1.4 counterpart (the 1.4 core dispatches 0..50 by number)
		RepDown_3A_05T2,
		RepDown_3A_05T3,
		RepDown_3A_06,
		RepDown_3A_07T1,
		RepDown_3A_07T2,
		RepDown_3B_06,
		RepDown_3B_07T0,
		RepDown_3B_07T1,
		RepDown_3C_12,
		RepDown_3C_13,
		RepDown_3C_14,
		RepDown_3C_15,
		RepDown_3C_16,
		RepDown_3C_23,
		RepDown_3C_24,
		RepDown_3C_25T1,
		RepDown_3C_25T2,
#endif
		/// <summary>
		/// Equals the number of members before it (51 in the 1.4 core, 68 in the 2.x core); usable
		/// as a count or array length only while it stays last.
		/// </summary>
		repeater_DownFunc_Max		//51, 2.x: 68
	}


	/// <summary>
	/// Function indexes of Repeater, the function indexes for Table 4-5
	/// up functions for the Up port( TX, input on the stream manager )  
	/// </summary>
	public enum Repeater_UpFunc_Indx
	{
		RepUp_3A_01,
		/// <summary>
		/// Same layout as the down-port enum, so the table steps here also run 0..43.
		/// </summary>
		RepUp_3A_02,
		RepUp_3A_03,
		RepUp_3A_04,
		RepUp_3A_05,

		//The TP contain 2 branches
		RepUp_3B_01a,
		RepUp_3B_01b,
		RepUp_3B_02,
		RepUp_3B_03a,
		RepUp_3B_03b,
		RepUp_3B_04,
		RepUp_3B_05,

		RepUp_3C_I_01a,
		RepUp_3C_I_01b,
		RepUp_3C_I_01c,
		RepUp_3C_I_01d,
		RepUp_3C_I_01e,
		RepUp_3C_I_01f,
		RepUp_3C_I_02,
		RepUp_3C_I_03,
		RepUp_3C_I_04,
		RepUp_3C_I_05,
		RepUp_3C_I_06,
		RepUp_3C_I_07,

		RepUp_3C_II_01a,
		RepUp_3C_II_01b,
		RepUp_3C_II_01c,

		RepUp_3C_II_01d,
		RepUp_3C_II_01e,
		RepUp_3C_II_01f,

		RepUp_3C_II_02a,
		RepUp_3C_II_02b,
		RepUp_3C_II_02c,

		RepUp_3C_II_03a,
		RepUp_3C_II_03b,
		RepUp_3C_II_03c,

		RepUp_3C_II_04a,
		RepUp_3C_II_04b,
		RepUp_3C_II_04c,
		RepUp_3C_II_05,
		RepUp_3C_II_06,
		RepUp_3C_II_07,
		RepUp_3C_II_08,
		RepUp_3C_II_09,					//43

		// End of 3.3A table 4.5

		RepUp_3C_I_02_hpd,
		RepUp_MsgBox					//45
	}
}
