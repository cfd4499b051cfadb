/*
 * Dialog that counts down once per second and closes with DialogResult true when time runs out,
 * unless the user pauses the count, aborts or continues first. An optional group of four radio
 * buttons lets the user classify the video; each choice, and the final one again at close, is
 * reported as an int through OnVideoCheckEvent.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media;

namespace Modules.Transmitter14.Views
{
    /// <summary>
    /// ResultChkDialog.xaml 的交互逻辑
    /// </summary>
    public partial class ResultChkDialog : Window
    {
        public delegate void VideoCheckEvent(int VideoType);
        public event VideoCheckEvent OnVideoCheckEvent;
        /// <summary>
        /// Toggled by Timer_Click to pause the countdown; ticks keep firing but change nothing
        /// while it is false.
        /// </summary>
        private bool TimeStartFlag = true;
        private DispatcherTimer DelayTimer = new DispatcherTimer();
        private int TimerCount = 60;
        private _VideoTypeEnum videotype = _VideoTypeEnum.E_GoodVideoWithHDCP;


        /// <summary>
        /// defVideotype 0 to 3 checks the matching button and sets the same enum value; any other
        /// number checks nothing here and leaves videotype at E_GoodVideoWithHDCP. A negative
        /// timercount shows no label and closes the dialog on the first tick.
        /// </summary>
        public ResultChkDialog(bool bShowVideoChk, string title, int timercount = 60, int defVideotype = 2)
        {
            InitializeComponent();
            this.DataContext = this;

            Title = title;
            this.TimerCount = timercount;
            if (TimerCount >= 0)
                Timer.Content = String.Format("{0}s", TimerCount);

            switch (defVideotype)
            {
                case 0:
                    GoodVideoWithHDCPBtn.IsChecked = true;
                    videotype = _VideoTypeEnum.E_GoodVideoWithHDCP;
                    break;
                case 1:
                    VideoSnowBtn.IsChecked = true;
                    videotype = _VideoTypeEnum.E_VideoSnow; 
                    break;
                case 2:
                    NoVideoBtn.IsChecked = true;
                    videotype = _VideoTypeEnum.E_NoVideo;
                    break;
                case 3:
                    PartVideoMuteBtn.IsChecked = true;
                    videotype = _VideoTypeEnum.E_PartVideoMute;
                    break;
                default:
                    break;
            }

            if (bShowVideoChk)
            {
                this.VideoChkContainer.Visibility = Visibility.Visible;
            }
            else
            {
                this.VideoChkContainer.Visibility = Visibility.Hidden;
            }

            DelayTimer.Tick += new EventHandler(DelayTimer_Tick);
            DelayTimer.Interval = new TimeSpan(0, 0, 1);
            DelayTimer.Start();
        }

        /// <summary>
        /// Decrements before showing: starting from 60 the label runs 59s down to 0s over 60 ticks,
        /// and the 61st tick closes the window, about 61 seconds in all.
        /// </summary>
        private void DelayTimer_Tick(object sender, EventArgs e)
        {
            if (TimeStartFlag)
            {
                TimerCount--;
                if (TimerCount >= 0)
                    Timer.Content = String.Format("{0}s", TimerCount);
                else
                {
                    // 退出窗体
                    DialogResult = true;
                    Close();
                }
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
            if (!TimeStartFlag)
            {
                Timer.Background = Brushes.LightPink;
            }
            else
            {
                Timer.Background = Brushes.Transparent;
            }
        }

        /// <summary>
        /// Maps the sender's Name to the enum and reports at once; an unmatched name keeps the
        /// previous choice but still raises the event.
        /// </summary>
        public void VideoCheckHandler(object sender, RoutedEventArgs e)
        {
            if ((sender as RadioButton).Name == "GoodVideoWithHDCPBtn")
            {
                videotype = _VideoTypeEnum.E_GoodVideoWithHDCP;
            }
            else if ((sender as RadioButton).Name == "NoVideoBtn")
            {
                videotype = _VideoTypeEnum.E_NoVideo;
            }
            else if ((sender as RadioButton).Name == "PartVideoMuteBtn")
            {
                videotype = _VideoTypeEnum.E_PartVideoMute;
            }
            else if ((sender as RadioButton).Name == "VideoSnowBtn")
            {
                videotype = _VideoTypeEnum.E_VideoSnow;
            }

            if (OnVideoCheckEvent != null)
                OnVideoCheckEvent((int)videotype);
        }

        /// <summary>
        /// The timer is stopped for every way of closing, including Abort and Continue. Subscribers
        /// then receive the last choice once more, or the constructor's default when none was made.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            DelayTimer.Stop();
               
            if (OnVideoCheckEvent != null)
                OnVideoCheckEvent((int)videotype);
        }

        /// <summary>
        /// Numbers match the defVideotype values the constructor accepts and the ints passed
        /// through OnVideoCheckEvent.
        /// </summary>
        private enum _VideoTypeEnum
        {
            E_GoodVideoWithHDCP = 0,
            E_VideoSnow = 1,
            E_NoVideo = 2,
            E_PartVideoMute = 3,
        }
    }
}
