#if HDCP2X
namespace HDCP2xBasic
#else
namespace HDCP1xBasic
#endif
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
