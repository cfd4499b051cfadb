/*
 * Sink test functions, numbered implicitly from zero in declaration order.
 */
namespace HDCP1xBasic
{
	/// <summary>
	/// Function indexes of Sink, 
	/// </summary>
	public enum SinkFunc_Indx
	{
		sink_1A_01,
		sink_1A_02a,
		sink_1A_02b,
		sink_1A_02c,
		sink_1A_03a,
		sink_1A_03b,
		sink_1A_03c,
		sink_1A_04,
		sink_1A_05,
		sink_1A_06,
		sink_1A_07,
		sink_1A_07a,
		sink_1A_08,
		sink_1A_09,

		sink_1B_01a,
		sink_1B_01b,
		
		sink_1B_02a,
		sink_1B_02b,
		sink_1B_02c,
		sink_1B_03,
		sink_1B_04a,
		sink_1B_04b,
		sink_1B_05,
		sink_1B_06,
		/// <summary>
		/// Equals the count of the 24 members above while it stays last.
		/// </summary>
		sink_Func_Max		//24
	}
}
