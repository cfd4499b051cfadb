 /*
  * Shows a modal check dialog that counts down and then chooses Continue by itself. It can also
  * show a group of radio buttons for grading the video result. The constructor sets the title and
  * countdown and preselects the radio button and stored kind that match defVideotype. It shows or
  * collapses that group and starts a one-second DispatcherTimer. Ticks lower the count unless the
  * timer button has paused it. Continue, Abort or an expired count sets DialogResult and closes.
  * Every radio selection raises OnVideoCheckEvent, and closing stops the timer and raises it
  * again, so the last call a subscriber gets carries the final kind.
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
    /// ResultChkDialog.xaml 的交互逻辑
    /// </summary> 
    public partial class ResultChkDialog : Window
    { 
        public delegate void VideoCheckEvent(int VideoType); 
        /// <summary>
        /// The int passed matches _VideoTypeEnum: 0 good video with HDCP, 1 snow, 2 no video, 3
        /// partial mute.
        /// </summary>
        public event VideoCheckEvent OnVideoCheckEvent; 
        /// <summary>
        /// True while the countdown runs; Timer_Click flips it to pause or resume.
        /// </summary>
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
        private _VideoTypeEnum videotype = new _VideoTypeEnum(); 
        /// <summary> 
        /// 构造函数
        /// </summary> 
        public ResultChkDialog(bool bShowVideoChk, string title,int timercount =60,int defVideotype = 2)
        { 
            this.InitializeComponent();

            this.DataContext = this; 
            this.Title = title; 

            this.TimerCount = timercount;
            // A negative count leaves the label unset and makes the first tick close the dialog.
            if(this.TimerCount >=0 )this.Timer.Content = String.Format("{0}s", this.TimerCount); 

            //default video type 
            switch (defVideotype)
            { 
                // With the default defVideotype of 2, NoVideoBtn is checked and E_NoVideo is
                // stored. A value outside 0 to 3 matches no case, so no button is checked and
                // videotype stays 0.
                case (int)_VideoTypeEnum.E_GoodVideoWithHDCP:
                    this.GoodVideoWithHDCPBtn.IsChecked = true; 
                    this.videotype = _VideoTypeEnum.E_GoodVideoWithHDCP; 
                    break; 
                case (int)_VideoTypeEnum.E_VideoSnow:
                    this.VideoSnowBtn.IsChecked = true; 
                    this.videotype = _VideoTypeEnum.E_VideoSnow; 
                    break; 
                case (int)_VideoTypeEnum.E_NoVideo:
                    this.NoVideoBtn.IsChecked = true; 
                    this.videotype = _VideoTypeEnum.E_NoVideo; 
                    break; 
                case (int)_VideoTypeEnum.E_PartVideoMute:
                    this.PartVideoMuteBtn.IsChecked = true; 
                    this.videotype = _VideoTypeEnum.E_PartVideoMute; 
                    break; 
            } 

            // When the group is collapsed, the close still reports the preselected kind through
            // OnVideoCheckEvent.
            if(bShowVideoChk) 
                this.VideoChkContainer.Visibility = System.Windows.Visibility.Visible; 
            else
                this.VideoChkContainer.Visibility = System.Windows.Visibility.Collapsed; 

            DelayTimer.Tick += new EventHandler(DelayTimer_Tick); 
            DelayTimer.Interval = new TimeSpan(0, 0, 1);   //Interval the first parameter is hour,the second is minute,the third is sencound 
            DelayTimer.Start(); 
        } 

        private void DelayTimer_Tick(object sender, EventArgs e) 
        { 
            if (TimeStartFlag)
            { 
                TimerCount--; 
                // With the default of 60 the label counts down from 60s to 0s. The 61st tick takes
                // the count to -1, sets DialogResult true and closes, about 61 seconds after
                // opening.
                if (TimerCount >= 0) this.Timer.Content = String.Format("{0}s", this.TimerCount); 
                else
                { 
                    // WPF allows DialogResult to be set only on a window opened with ShowDialog.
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
            TimeStartFlag = !TimeStartFlag; 
            // The pink background marks a paused countdown, and a second click resumes from the
            // same count.
            if(!TimeStartFlag)
                this.Timer.Background = Brushes.LightPink; 
            else
                this.Timer.Background = Brushes.Transparent; 

        } 

        public void VideoCheckHandler(object sender, RoutedEventArgs e)
        { 
            // The cast needs sender to be a RadioButton. A name that matches none of the four
            // keeps the old kind, but the event is still raised.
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
            // Stopping the timer here keeps its ticks from running after the window has closed.
            DelayTimer.Stop(); 
            if (OnVideoCheckEvent != null) 
                OnVideoCheckEvent((int)this.videotype); 
        } 

    } 
} 
