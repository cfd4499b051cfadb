namespace HDCP1xBasic
{
    /// <summary>
    /// The interface types of the devices 
    /// </summary>
    public enum _E_devName
    {
        HDMI,
        /// <summary>
        /// Implicit values: HDMI = 0, MHL = 1.
        /// </summary>
        MHL
    }
}
