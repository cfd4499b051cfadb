namespace HDCP1xBasic
{
	/// <summary>
	/// The HDCP features, containing the flags for the options 
	/// </summary>
	public enum _HDCP_Features
	{
		PRO_HDCP2_2 = 1 << 30,
		PRO_HDCP1_4 = 1 << 29,

		Inter2_2_HDMI = 1 << 23,
		Inter2_2_MHL3 = 1 << 22,
		Test2_2_Receiver = 1 << 19,
		Test2_2_Transmitter = 1 << 18,
		Test2_2_Repeater = 1 << 17,
		/// <summary>
		/// 0x40CE0080 = bit 30 plus bits 23, 22, 19, 18, 17 plus bit 7 (HDCP2xTo1xRep).
		/// </summary>
		PRO_HDCP2_2_Mask = 0x40CE0080,

		Inter1_4_HDMI = 1 << 15,
		Inter1_4_MHL = 1 << 14,
		Test1_4_Receiver = 1 << 11,
		Test1_4_Transmitter = 1 << 10,
		Test1_4_Repeater = 1 << 9,
		/// <summary>
		/// 0x2000CE80 = bit 29 plus bits 15, 14, 11, 10, 9 plus bit 7, so HDCP2xTo1xRep belongs to
		/// both masks.
		/// </summary>
		PRO_HDCP1_4_Mask = 0x2000CE80,

		HDCP2xTo1xRep = 1 << 7,
	}
}
