namespace Samples
{
    using System.Windows;
    using Microsoft.Practices.Prism.UnityExtensions;
    using Unity;

    /// <summary>
    /// Builds the shell and loads the test modules; each module shows itself only when its
    /// Permissions bit is set.
    /// </summary>
    public class Bootstrapper : UnityBootstrapper
    {
        protected override DependencyObject CreateShell()
        {
            return Container.Resolve<Shell>();
        }

        protected override void InitializeShell()
        {
            Application.Current.MainWindow = (Window)Shell;
            Application.Current.MainWindow.Show();
        }

        protected override void ConfigureModuleCatalog()
        {
            ModuleCatalog.AddModule(typeof(Modules.Transmitter.TransmitterModule));
            ModuleCatalog.AddModule(typeof(Modules.Receiver.ReceiverModule));
            ModuleCatalog.AddModule(typeof(Modules.Repeater.RepeaterModule));
            ModuleCatalog.AddModule(typeof(Modules.Transmitter14.TransmitterModule14));
            ModuleCatalog.AddModule(typeof(Modules.Repeater14.RepeaterModule14));
        }
    }
}
