 /*
  * Shows a modal prompt with a countdown that chooses Continue by itself when time runs out, and
  * reports a selected video result to subscribers as an int. The constructor fills in the title
  * and message and starts a one-second DispatcherTimer. Each tick lowers the count unless the
  * timer button has paused it. Continue, Abort or an expired count sets DialogResult and closes
  * the window. Radio buttons store a video kind and raise OnVideoCheckEvent, and closing stops the
  * timer and raises the event once more with the last stored kind.
  */
 using System; 
using Microsoft.Win32; 
using System.Windows; 
using System.Windows.Controls; 
using System.Windows.Media; 
using System.Threading; 
using System.Windows.Threading; 

namespace Modules.Transmitter.Views
{ 
    /// <summary> 
    /// MessageBoxWin.xaml 的交互逻辑
    /// </summary> 
    public partial class MessageBoxWin : Window
    { 
        public delegate void VideoCheckEvent(int VideoType); 
        /// <summary>
        /// Subscribers receive the _VideoTypeEnum value as an int: 0 good video with HDCP, 1 snow,
        /// 2 no video, 3 partial mute.
        /// </summary>
        public event VideoCheckEvent OnVideoCheckEvent; 
        private bool TimeStartFlag = true; 
        private DispatcherTimer DelayTimer = new DispatcherTimer(); 
        private int TimerCount = 60; 
        private enum _VideoTypeEnum 
        { 
            E_GoodVideoWithHDCP = 0, 
            E_VideoSnow, 
            E_NoVideo, 
            E_PartVideoMute 
        } 
        /// <summary>
        /// The default enum value is 0, E_GoodVideoWithHDCP, so that is what the event reports
        /// until a radio button changes it.
        /// </summary>
        private _VideoTypeEnum videotype = new _VideoTypeEnum(); 
        /// <summary> 
        /// 构造函数
        /// </summary> 
        public MessageBoxWin(string title, string lblContent, int timercount)
        { 
            this.InitializeComponent();

            this.DataContext = this; 
            this.Title = title; 

            this.LabelContent.Content = lblContent; 

            this.TimerCount = timercount;
            // If the count is negative the label is left as it is, and the first tick closes the
            // window with DialogResult true.
            if(this.TimerCount >=0 )this.Timer.Content = String.Format("{0}s", this.TimerCount); 

            DelayTimer.Tick += new EventHandler(DelayTimer_Tick); 
            DelayTimer.Interval = new TimeSpan(0, 0, 1);   //Interval the first parameter is hour,the second is minute,the third is sencound 
            DelayTimer.Start(); 
        } 

        private void DelayTimer_Tick(object sender, EventArgs e) 
        { 
            // With a count of 3 the label starts at 3s and the ticks show 2s, 1s and 0s. The
            // fourth tick takes the count to -1 and closes the window, about four seconds in all.
            if (TimeStartFlag)
            { 
                TimerCount--; 
                if (TimerCount >= 0) this.Timer.Content = String.Format("{0}s", this.TimerCount); 
                else
                { 
                    // WPF allows DialogResult to be set only on a window shown with ShowDialog.
                    DialogResult = true; 
                    this.Close(); 
                } 
            } 
        } 

        private void Abort_Click(object sender, RoutedEventArgs e)
        { 
            DialogResult = false; 
            this.Close(); 
        } 

        private void Continue_Click(object sender, RoutedEventArgs e)
        { 
            DialogResult = true; 
            this.Close(); 
        } 
        private void Timer_Click(object sender, RoutedEventArgs e)
        { 
            // While paused the timer keeps firing, but its ticks do nothing.
            TimeStartFlag = !TimeStartFlag; 
            if(!TimeStartFlag)
                this.Timer.Background = Brushes.LightPink; 
            else
                this.Timer.Background = Brushes.Transparent; 

        } 

        public void VideoCheckHandler(object sender, RoutedEventArgs e)
        { 
            if (((RadioButton)sender).Name == "GoodVideoWithHDCPBtn") 
            { 
                this.videotype = _VideoTypeEnum.E_GoodVideoWithHDCP; 
            } 
            else if (((RadioButton)sender).Name == "NoVideoBtn") 
            { 
                this.videotype = _VideoTypeEnum.E_NoVideo; 
            } 
            else if (((RadioButton)sender).Name == "PartVideoMuteBtn") 
            { 
                this.videotype = _VideoTypeEnum.E_PartVideoMute; 
            } 
            else if (((RadioButton)sender).Name == "VideoSnowBtn") 
            {     
                this.videotype = _VideoTypeEnum.E_VideoSnow; 
            } 

            if (OnVideoCheckEvent != null) 
                OnVideoCheckEvent((int)this.videotype); 
        } 

        protected override void OnClosed(EventArgs e) 
        { 
            base.OnClosed(e);
            // Stopping the timer here keeps its ticks from touching a window that is already
            // closed.
            DelayTimer.Stop(); 
            if (OnVideoCheckEvent != null) 
                OnVideoCheckEvent((int)this.videotype); 
        } 

    } 
} 
