namespace HDCP1xBasic
{
	/// <summary>
	/// The HDCP protocol version
	/// </summary>
	public enum _E_HdcpProtocol14
	{
		/// <summary>
		/// The only member, so its value is 0.
		/// </summary>
		PRO1_4
	}

}
