/*
 * Plays a video in a VlcControl placed inside borderMedia. PlayVideo stores the path and rebuilds
 * the player: creation runs on a worker task, and its continuation subscribes player events that
 * post time text, seek slider and toggle updates to the dispatcher before starting playback.
 * isMouseDown is shared between the slider handlers and the time update so a drag is not
 * overwritten.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Vlc.DotNet.Core;
using Vlc.DotNet.Core.Interops.Signatures;
using Vlc.DotNet.Wpf;
using System.Threading.Tasks;
using IxroVo.CoreLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;

namespace IxroVo.ShareLibrary.Views
{
    public partial class VideoPlayerWindow : Window
    {
        bool isMouseDown = false;//鼠标是否点击拖动了进度条
        private string videoPath = string.Empty;
        private VlcControl control;
        public VideoPlayerWindow()
        {
            // Any construction failure is logged rather than passed to the caller.
            try
            {
                InitializeComponent();
                this.Loaded += new RoutedEventHandler(VideoPlayerWindow_Loaded);
                Closed += new EventHandler(VideoPlayerWindow_Closed);
                sliderPlay.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(SliderPlay_PreviewMouseLeftButtonDown);
                sliderPlay.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(SliderPlay_PreviewMouseLeftButtonUp);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        void VideoPlayerWindow_Closed(object sender, EventArgs e)
        {
            control.Dispose();
        }

        private void VideoPlayerWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.Owner != null)
            {
                this.WindowState = this.Owner.WindowState;
                this.Width = Owner.ActualWidth;
                this.Height = Owner.ActualHeight;
            }
        }

        private void SliderPlay_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            isMouseDown = true;
        }

        private void SliderPlay_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (isMouseDown)
            {
                // Applies the drag on release; slider values are milliseconds because Maximum is
                // set to Length, so 90000 seeks to 1:30.
                control.SourceProvider.MediaPlayer.Time = (long)sliderPlay.Value;
                isMouseDown = false; 
            }
        }

        void IxroVoButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        public void PlayVideo(string iPath)
        {
            videoPath = iPath;
            InitVlcControl();
        }

        private void OnMouseLeftButtonDownAtTitlee(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        /// <summary>
        /// Checked resumes a paused player or plays videoPath again from the start; unchecked
        /// pauses.
        /// </summary>
        private void btnPlay_Click(object sender, RoutedEventArgs e)
        {
            if (btnPlay.IsChecked.Value)
            {
                if (control.SourceProvider.MediaPlayer != null)
                {
                    if (control.SourceProvider.MediaPlayer.State == MediaStates.Paused)
                    {
                        control.SourceProvider.MediaPlayer.Play();
                    }
                    else
                    {
                        control.SourceProvider.MediaPlayer.Play(videoPath);
                    }
                }
            }
            else
            {
                control.SourceProvider.MediaPlayer.Pause();
            }
        }
        /// <summary>
        /// Disposing the earlier control and replacing borderMedia's child keeps one native player
        /// on screen. Events are subscribed only after CreatePlayer finishes on the worker task, so
        /// the first Play is queued from the continuation.
        /// </summary>
        private void InitVlcControl()
        {
            if (control != null)
            {
                control.Dispose();
            }
            control = new VlcControl();
            borderMedia.Child = control;
            Task.Factory.StartNew(() =>
            {
                control.SourceProvider.CreatePlayer(ConfigBase.VlcLibDirectory);
            }).ContinueWith(t =>
            {

                // Handlers are raised off the UI thread, so each posts its work through
                // Dispatcher.BeginInvoke.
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
                        // While dragging, progress updates are skipped so the thumb stays where
                        // the user holds it.
                        if (control.SourceProvider.MediaPlayer != null&&!isMouseDown)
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
                        // Length becomes available once playing, so the slider range and the total
                        // time are set here.
                        sliderPlay.Maximum = control.SourceProvider.MediaPlayer.Length;
                        runLength.Text = FormatTime(control.SourceProvider.MediaPlayer.Length);
                    }));
                };
                control.SourceProvider.MediaPlayer.Stopped += (sender, e) =>
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Resets the toggle without raising Click; because the state is no longer
                        // Paused, the next user check plays videoPath again.
                        btnPlay.IsChecked = false;
                    }));
                };
                // Checking the toggle first keeps its state in step with the playback started
                // here.
                Dispatcher.BeginInvoke(new Action(() =>
                { 
                    btnPlay.IsChecked = true;
                    control.SourceProvider.MediaPlayer.Play(videoPath);
                }));
            });

        }

        private string FormatTime(long time)
        {
            // Milliseconds to ticks: 3723000 ms gives 37,230,000,000 ticks, formatted 01:02:03.
            return TimeSpan.FromTicks((long)Math.Round(time * 10000000 / 1000.0, 0)).ToString(@"hh\:mm\:ss");
        }
    }
}
