/*
 * Loads images off the UI thread. Queue adds requests to a blocking collection, and one background
 * thread started by the static constructor drains it in arrival order. Each request is downloaded
 * or read from disk, decoded and frozen, then passed to OnComplate on the image's dispatcher.
 * Nothing here assigns the loaded bitmap to the image, and a failed load is logged without any
 * callback.
 */
using IxroVo.CoreLibrary.PublicLib;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace IxroVo.ControlLibrary
{
    /// <summary>
    /// 图片加载队列：后台线程按顺序下载（http/https）或读取（本地文件）并解码图片，
    /// 完成后在图片所属的界面线程上触发 OnComplate
    /// </summary>
    public static class ImageQueue
    {
        public delegate void ComplateDelegate(Image i, string u, BitmapImage b);

        /// <summary>
        /// 图片加载完成（在该图片的界面线程上触发）
        /// </summary>
        public static event ComplateDelegate OnComplate;

        private static readonly BlockingCollection<ImageQueueInfo> queue = new BlockingCollection<ImageQueueInfo>();

        static ImageQueue()
        {
            Thread thread = new Thread(Run);
            // Runs in the background so that the endless consuming loop does not keep the process
            // alive at exit.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// 加入队列；地址为空时直接清除图片
        /// </summary>
        public static void Queue(ImageQueueInfo info)
        {
            if (string.IsNullOrEmpty(info.url))
            {
                // This runs on the caller's thread, so Queue must be called from the image's own
                // thread.
                info.image.Source = null;
                return;
            }
            queue.Add(info);
        }

        private static void Run()
        {
            foreach (ImageQueueInfo info in queue.GetConsumingEnumerable())
            {
                try
                {
                    BitmapImage bitmap = Load(info.url, info.decodePixelWidth);
                    // OnComplate is read when the callback runs on the UI thread, not when loading
                    // finished.
                    info.image.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (OnComplate != null)
                        {
                            OnComplate(info.image, info.url, bitmap);
                        }
                    }));
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                }
            }
        }

        private static BitmapImage Load(string url, int decodePixelWidth)
        {
            byte[] data;
            Uri uri = new Uri(url, UriKind.RelativeOrAbsolute);
            if (uri.IsAbsoluteUri && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                using (WebClient client = new WebClient())
                {
                    data = client.DownloadData(uri);
                }
            }
            else
            {
                // An absolute file URI or a rooted path is read through its local path. A relative
                // address is read as given, relative to the current directory.
                data = File.ReadAllBytes(uri.IsAbsoluteUri ? uri.LocalPath : url);
            }
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            // OnLoad decodes everything during EndInit, so the memory stream is not needed
            // afterwards. A decode width of 0 keeps the natural size.
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.DecodePixelWidth = decodePixelWidth;
            bitmap.StreamSource = new MemoryStream(data);
            bitmap.EndInit();
            // 冻结后才能交给界面线程使用
            bitmap.Freeze();
            return bitmap;
        }
    }
}
