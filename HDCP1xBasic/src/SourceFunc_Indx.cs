/*
 * Source test functions, numbered implicitly from zero in declaration order, with no trailing
 * count member.
 */
namespace HDCP1xBasic
{
	/// <summary>
	/// Function indexes of Source
	/// </summary>
	public enum SourceFunc_Indx
	{
		source_2C_01a_test,
		source_2C_01b_test,
		source_2C_01c_test,
		source_2C_01d_test,
		source_2C_01e_test,
		source_2C_01f_test,

		source_2C_02_test,
		source_2C_03_test,

		source_2C_04a_test,
		source_2C_04b_test,
		source_2C_04c_test,
		source_2C_04d_test,
		source_2C_04e_test,
		/// <summary>
		/// Last value is 13.
		/// </summary>
		source_2C_04f_test
	}
}
