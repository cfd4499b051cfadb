/*
 * Modal countdown window. It counts down once per second from the given start, and when the count
 * drops below zero it closes itself with a positive result. The user can pause the count, abort,
 * continue or pick a video type. The chosen type is reported through OnVideoCheckEvent on each
 * radio-button choice and once more on close.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using HDCP2xBasic;

namespace Modules.Repeater.Views
{
    /// <summary>
    /// Interaction logic for MessageBoxWin.xaml
    /// </summary>
    public partial class MessageBoxWin : Window
    {
        /// <summary>
        /// Uses the same values 0 to 3 as RepeaterModule's video-type enum.
        /// </summary>
        private enum _VideoTypeEnum
        {
            E_GoodVideoWithHDCP = 0,
            E_VideoSnow = 1,
            E_NoVideo = 2,
            E_PartVideoMute = 3,
        };

        public delegate void VideoCheckEvent(int VideoType);
        public event VideoCheckEvent OnVideoCheckEvent = null;
        private Boolean TimeStartFlag = true;
        DispatcherTimer DelayTimer = new DispatcherTimer();
        private int TimerCount = 60;
        /// <summary>
        /// Defaults to good video, so closing without a pick reports 0.
        /// </summary>
        private _VideoTypeEnum videotype = _VideoTypeEnum.E_GoodVideoWithHDCP;
        public MessageBoxWin(string title, string lblContent, int timercount)
        {
            InitializeComponent();
            this.DataContext = this;
            Title = title;
            LabelContent.Content = lblContent;
            TimerCount = timercount;
            // A negative start leaves the label as designed, and the window closes on the first
            // tick.
            if (TimerCount >= 0) Timer.Content = String.Format("{0}s", TimerCount);
            DelayTimer.Tick += new EventHandler(DelayTimer_Tick);
            DelayTimer.Interval = new TimeSpan(0, 0, 1);
            DelayTimer.Start();                // starting 1s' timer
        }

        private void DelayTimer_Tick(object sender, EventArgs e)
        {
            // While paused, nothing changes. With a start of 60 the label steps down to 0, and the
            // next tick takes the count to -1, closing the window about 61 seconds after it
            // opened. WPF allows setting DialogResult only on a window opened with ShowDialog.
            if (TimeStartFlag)
            {
                TimerCount--;
                if (TimerCount >= 0) Timer.Content = String.Format("{0}s", TimerCount);
                else
                {
                    DialogResult = true;
                    Close();
                };
            }
        }

        private void Abort_Click(object sender, RoutedEventArgs e)
        {            
            DialogResult = false;
            Close();
        }

        private void Continue_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void Timer_Click(object sender, RoutedEventArgs e)
        {
            TimeStartFlag = !TimeStartFlag;
            if (TimeStartFlag == false) 
            {
                Timer.Background = Brushes.LightPink;
            }
            else
            {
                Timer.Background = Brushes.Transparent;
            }
        }

        public void VideoCheckHandler(object sender, RoutedEventArgs e)
        {
            // Matches on the control's Name. A name other than these four keeps the previous type
            // but still raises the event.
            if (((RadioButton)sender).Name == "GoodVideoWithHDCPBtn")
            {
                videotype = _VideoTypeEnum.E_GoodVideoWithHDCP; 
            }
            else if (((RadioButton)sender).Name == "NoVideoBtn")
            {
                videotype = _VideoTypeEnum.E_NoVideo;
            }
            else if (((RadioButton)sender).Name == "PartVideoMuteBtn")
            {
                videotype = _VideoTypeEnum.E_PartVideoMute; 
            }
            else if (((RadioButton)sender).Name == "VideoSnowBtn")
            {
                videotype = _VideoTypeEnum.E_VideoSnow; 
            }
            if (OnVideoCheckEvent != null) OnVideoCheckEvent((int)videotype);
        }
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            DelayTimer.Stop();
            // The type is reported again on close, whether the window was closed by a button, by
            // the timeout or by its frame.
            if (OnVideoCheckEvent != null) OnVideoCheckEvent((int)videotype);
        }
    }
}
