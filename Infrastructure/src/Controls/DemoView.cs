namespace Infrastructure.Controls
{
    using System.Windows.Controls;

    /// <summary>
    /// The content view that each module's HomeView derives from.
    /// </summary>
    public class DemoView : UserControl
    {
    }
}
