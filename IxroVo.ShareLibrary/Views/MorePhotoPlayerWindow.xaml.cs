/*
 * A window that lists a set of photos and shows one image at a time, sized to match its owner on
 * load. The list constructor binds the photos to lsPhotos. ShowImage lets outside code change the
 * displayed image by setting ixrovoImage's EJImageUrl. The image button closes the window.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using IxroVo.ControlLibrary;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest;
using Newtonsoft.Json;
using System.Windows.Threading;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;


namespace IxroVo.ShareLibrary.Views
{
    public partial class MorePhotoPlayerWindow : Window
    {

        public MorePhotoPlayerWindow()
        {
            InitializeComponent();
            this.Loaded += PhotoPlayerWindow_Loaded;
        }
        /// <summary>
        /// This chains to the parameterless constructor, so InitializeComponent and the Loaded hook
        /// run before lsPhotos is touched.
        /// </summary>
        public MorePhotoPlayerWindow(List<PubPhotoModel> list)
            : this()
        {
            // A null or empty list is still bound. Only a non-empty list gets its first item
            // preselected, because SelectedIndex 0 has no item to point to in an empty list.
            lsPhotos.ItemsSource=list;
            if (list!=null && list.Count > 0)
                lsPhotos.SelectedIndex = 0;

        }
        private void PhotoPlayerWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // As in the other player windows, the state and actual size are copied from the owner
            // only when one was assigned before Show.
            if (this.Owner != null)
            {
                this.WindowState = this.Owner.WindowState;
                this.Width = this.Owner.ActualWidth;
                this.Height = this.Owner.ActualHeight;
            }
        }
        /// <summary>
        /// 外部设置播放的图片
        /// </summary>
        /// <param name="iImageUrl"></param>
        public void ShowImage(String iImageUrl)
        {
            ixrovoImage.EJImageUrl = iImageUrl;
        }
        private void IxroVoButtonWithImage_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
