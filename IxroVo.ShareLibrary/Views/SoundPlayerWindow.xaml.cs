/*
 * Plays one audio file through a VlcControl that is never added to the visual tree. PlaySound
 * stores the path and rebuilds the player: creation runs on a worker task, and its continuation
 * subscribes player events that post time text, seek slider, toggle and volume icon updates to the
 * dispatcher, then starts playback. isMouseDown is shared between the slider handlers and the time
 * update so a drag is not overwritten, and closing the window disposes the control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Vlc.DotNet.Core.Interops.Signatures;
using Vlc.DotNet.Wpf;
using IxroVo.CoreLibrary;
using System.Windows.Media.Animation;
using IxroVo.CoreLibrary.CoreBase;
using System.Threading.Tasks;

namespace IxroVo.ShareLibrary.Views
{
    /// <summary>
    /// SoundPlayerWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SoundPlayerWindow : Window
    {
        /// <summary>
        /// True between a left press and release on the seek slider; while set, TimeChanged leaves
        /// the slider alone so the dragged position survives until release.
        /// </summary>
        bool isMouseDown = false;
        private string MP3Path = string.Empty;
        private VlcControl control;
        public SoundPlayerWindow()
        {
            InitializeComponent();

            Closed += new EventHandler(SoundPlayerWindow_Closed);

            this.Loaded += new RoutedEventHandler(SoundPlayerWindow_Loaded);
            sliderPlay.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(SliderPlay_PreviewMouseLeftButtonDown);
            sliderPlay.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(SliderPlay_PreviewMouseLeftButtonUp);
            sliderVolume.ValueChanged += new RoutedPropertyChangedEventHandler<double>(SliderVolume_ValueChanged);
            
        }

        void SoundPlayerWindow_Closed(object sender, EventArgs e)
        {
            this.control.Dispose();
        }

        void SoundPlayerWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.Owner != null)
            {
                this.WindowState = this.Owner.WindowState;
                this.Width = Owner.ActualWidth;
                this.Height = Owner.ActualHeight;
            }
        }

        void IxroVoButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void SliderPlay_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            isMouseDown = true;
        }

        private void SliderPlay_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (isMouseDown)
            {
                // Seeks on release; the slider's Maximum is the media Length in milliseconds, so a
                // value of 30000 jumps to 30 s.
                this.control.SourceProvider.MediaPlayer.Time = (long)sliderPlay.Value;
                isMouseDown = false;
            }
        }

        private void SliderVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider value is truncated to the player's integer volume, so 45.8 becomes 45.
            control.SourceProvider.MediaPlayer.Audio.Volume = (int)sliderVolume.Value;
        }

        public void PlaySound(string iPath)
        {
            MP3Path = iPath;
            InitVlcControl();
        }

        private void OnMouseLeftButtonDownAtTitlee(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        /// <summary>
        /// Checked resumes a paused player or otherwise plays MP3Path again from the start, for
        /// example after it stopped; unchecked pauses. The storyboard repeats while playing and
        /// stops on pause.
        /// </summary>
        private void btnPlay_Click(object sender, RoutedEventArgs e)
        {
            Storyboard storyboard = (Storyboard)this.FindResource("LoadStoryboard");
            if (btnPlay.IsChecked.Value)
            {
                if (control.SourceProvider.MediaPlayer != null)
                {
                    storyboard.RepeatBehavior = RepeatBehavior.Forever;
                    storyboard.Begin();
                    if (control.SourceProvider.MediaPlayer.State == MediaStates.Paused)
                        control.SourceProvider.MediaPlayer.Play();
                    else
                        control.SourceProvider.MediaPlayer.Play(MP3Path);
                }
            }
            else
            {
                storyboard.Stop();
                control.SourceProvider.MediaPlayer.Pause();
            }
        }

        /// <summary>
        /// Any earlier control is disposed first so only one native player exists. The player's
        /// events are subscribed only after CreatePlayer finishes on the worker task, so the
        /// handlers and the first Play wait for it.
        /// </summary>
        private void InitVlcControl()
        {
            if (control != null)
            {
                control.Dispose();
            }
            control = new VlcControl();

            Task.Factory.StartNew(() =>
            {
                control.SourceProvider.CreatePlayer(ConfigBase.VlcLibDirectory);
            }).ContinueWith(t =>
            {

                // Player events are raised off the UI thread, so each handler posts its UI work
                // through Dispatcher.BeginInvoke.
                control.SourceProvider.MediaPlayer.MediaChanged += (sender, e) =>
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        runTime.Text = "00:00:00";
                        runLength.Text = "00:00:00";
                    }));
                };

                control.SourceProvider.MediaPlayer.TimeChanged += (sender, e) =>
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Time is in milliseconds, matching the slider range set from Length.
                        if (control.SourceProvider.MediaPlayer != null && !isMouseDown)
                        {
                            sliderPlay.Value = control.SourceProvider.MediaPlayer.Time;
                            runTime.Text = FormatTime(control.SourceProvider.MediaPlayer.Time);
                        }
                    }));
                };

                control.SourceProvider.MediaPlayer.Playing += (sender, e) =>
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Length is known once playback starts, so the slider maximum and the
                        // total time text are set here.
                        sliderPlay.Maximum = control.SourceProvider.MediaPlayer.Length;
                        runLength.Text = FormatTime(control.SourceProvider.MediaPlayer.Length);
                    }));
                };
                control.SourceProvider.MediaPlayer.Stopped += (sender, e) =>
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Setting IsChecked from code does not raise Click, so this only resets
                        // the toggle and does not call Pause.
                        btnPlay.IsChecked = false;
                    }));
                };

                control.SourceProvider.MediaPlayer.AudioVolume += (sender, e) =>
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        string uri = "/IxroVo.ThemeLibrary;component/Images/6-7-5.png";
                        if (control.SourceProvider.MediaPlayer.Audio.Volume == 0)
                            uri = "/IxroVo.ThemeLibrary;component/Images/6-7-5-1.png";
                        imgVolume.Source = new BitmapImage(new Uri(uri, UriKind.Relative));
                    }));
                };

                // Posted to the dispatcher because the continuation does not run on the UI thread;
                // checking the toggle first keeps it in step with playback.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    btnPlay.IsChecked = true;
                    control.SourceProvider.MediaPlayer.Play(MP3Path);
                }));
            });

        }

        private string FormatTime(long time)
        {
            // Converts milliseconds to ticks (10,000 per ms): 65000 ms gives 650,000,000 ticks,
            // shown as 00:01:05.
            return TimeSpan.FromTicks((long)Math.Round(time * 10000000 / 1000.0, 0)).ToString(@"hh\:mm\:ss");
        }
    }
}
