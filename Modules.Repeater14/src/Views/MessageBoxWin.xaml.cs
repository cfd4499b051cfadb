using System;
using System.Windows;
using System.Windows.Threading;

namespace Modules.Repeater14.Views
{
    /// <summary>
    /// The operator prompt with a countdown: the message, the seconds left and Continue; when the
    /// count runs out the dialog closes as if Continue were pressed.
    /// </summary>
    public partial class MessageBoxWin : Window
    {
        private DispatcherTimer DelayTimer = new DispatcherTimer();
        private int TimerCount = 60;

        public MessageBoxWin(string title, string lblContent, int timercount)
        {
            InitializeComponent();
            Title = title;
            LabelContent.Content = lblContent;
            TimerCount = timercount;
            if (TimerCount >= 0) Timer.Content = String.Format("{0}s", TimerCount);
            DelayTimer.Tick += new EventHandler(DelayTimer_Tick);
            DelayTimer.Interval = new TimeSpan(0, 0, 1);
            DelayTimer.Start();                // starting 1s' timer
        }

        private void DelayTimer_Tick(object sender, EventArgs e)
        {
            TimerCount--;
            if (TimerCount >= 0) Timer.Content = String.Format("{0}s", TimerCount);
            else
            {
                DialogResult = true;
                Close();
            }
        }

        private void Continue_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            DelayTimer.Stop();
        }
    }
}
