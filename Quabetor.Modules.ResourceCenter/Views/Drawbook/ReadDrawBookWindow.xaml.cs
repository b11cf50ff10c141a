/*
 * Shows a picture book's pages in a viewer. Given a book id, it fetches the book on a background
 * task and parses the JSON there. It then switches back to the UI thread to build one image
 * control per page, in the order the server returned them. Pages alternate between left and right
 * alignment, and the loading overlay is hidden after the last image is added. A failed request, a
 * status other than 1, or a parse error shows a load-failure message instead.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.Modules.ResourceCenter.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

namespace Quabetor.Modules.ResourceCenter.Views.Drawbook
{
    /// <summary>
    /// ReadDrawBookWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ReadDrawBookWindow : Window
    {
        public ReadDrawBookWindow()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Chains to the parameterless constructor so the XAML controls exist before loading
        /// starts; the load returns at once and finishes asynchronously.
        /// </summary>
        public ReadDrawBookWindow(string iDrawBookId) : this()
        {
            LoadBookPhotoList(iDrawBookId);
        }

        /// <summary>
        /// 加载绘本图片
        /// </summary>
        private void LoadBookPhotoList(string iDrawBookId)
        {
            Task.Factory.StartNew(() =>
            {
                var result = new GetSingleDrawbookHandler(iDrawBookId).GetWithJWT();
                // Only a response with status 1 is parsed; a null response or any other status
                // yields null, which the continuation treats as a failure.
                if (result != null && result.ResponseStatus == 1)
                {
                    return JsonHelper.ToObject<DrawbookModel>(result.Data.ToString());
                }
                return null;
            }).ContinueWith(t =>
            {
                // The continuation can run on a pool thread, so all UI work is marshalled onto the
                // window's dispatcher.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // A JSON parse exception inside the task is reported the same way as a null
                    // result.
                    if (t.Exception == null && t.Result != null)
                    {
                        AddBookPhotoItem(t.Result);
                    }
                    else
                    {
                        IxroVoMessageBox.Show(this, "加载数据失败");
                    }
                }));
            });
        }

        /// <summary>
        /// 添加绘本图片显示
        /// </summary>
        private void AddBookPhotoItem(DrawbookModel result)
        {
            List<BookPhotoModel> list = new List<BookPhotoModel>();
            // Copies each server image entry into a page model, keeping the server's order;
            // OrderNum is copied but the list is not re-sorted.
            foreach (var item in result.ImageList)
            {
                BookPhotoModel entity = new BookPhotoModel();
                entity.Id = item.Id;
                entity.OrderNum = item.OrderNum;
                list.Add(entity);
                entity.ImagePath = item.ImagePath;
            }
            LoadImages(list);
        }
        /// <summary>
        /// 加载每页绘本图片
        /// </summary>
        private void LoadImages(List<BookPhotoModel> iList)
        {
            // Counts the pages added so far: even indexes go left and odd ones go right, e.g. the
            // third image (index 2) is left-aligned.
            int sumer = 0;
            foreach (BookPhotoModel item in iList)
            {
                IxroVoImage image = new IxroVoImage();
                image.EJImageUrl = item.ImagePath;
                // Each page gets a decode width of 1080 pixels, and Uniform stretch keeps its
                // aspect ratio inside the viewer.
                image.DecodePixelWidth = 1080;
                image.Stretch = Stretch.Uniform;
                if (sumer % 2 == 0)
                {
                    image.HorizontalAlignment = HorizontalAlignment.Left;
                }
                else
                {
                    image.HorizontalAlignment = HorizontalAlignment.Right;
                }
                sumer++;
                bookViewer.Items.Add(image);
                //这里是用来连续加载多张图片，切勿去掉
                ConfigBase.DoEvents();
            }
            //加载完关闭遮罩层
            shadeBorder.Visibility = System.Windows.Visibility.Collapsed;
        }


        #region Others

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion
    }
}
