/*
 * A window that sizes itself to its owner and plays a movie path handed to PlayFlash through
 * flashControl. The caller creates the window, sets the path with PlayFlash and shows it. The
 * close button stops and disposes the control before closing the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.PublicLib;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest;
using Newtonsoft.Json;
using System.Windows.Threading;


namespace IxroVo.ShareLibrary.Views
{
    public partial class FlashPlayerWindow : Window
    {

        public FlashPlayerWindow()
        {
            InitializeComponent();
            this.Loaded += FlashPlayerWindow_Loaded;
        }

        private void FlashPlayerWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Without an owner, the window keeps the size and state it has in XAML.
            if (this.Owner != null)
            {
                // The state is copied first, so a maximized owner yields a maximized player. The
                // sizes use ActualWidth and ActualHeight because those hold the owner's rendered
                // size.
                this.WindowState = this.Owner.WindowState;
                this.Width = this.Owner.ActualWidth;
                this.Height = this.Owner.ActualHeight;
            }
        }

        private void IxroVoButton_Click(object sender, RoutedEventArgs e)
        {
            // The control is stopped and disposed before Close, so playback ends together with the
            // window.
            flashControl.Stop();
            flashControl.Dispose();
            this.Close();
        }

        /// <summary>
        /// 播放视频
        /// </summary>
        /// <param name="iFlashPath"></param>
        public void PlayFlash(String iFlashPath)
        {
            this.flashControl.Movie = iFlashPath;
        }
    }
}
