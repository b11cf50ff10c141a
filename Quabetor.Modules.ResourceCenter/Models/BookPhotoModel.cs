/*
 * Holds one picture-book page for display, editing and upload, and raises change notifications so
 * bound views refresh. Assigning ImagePath or ThumbnailPath loads the picture and also keeps it as
 * an original copy. Rotation, brightness and cropping each rebuild BindingImageSource or Thumbnail
 * from that original, so edits replace one another rather than stack. SaveImage writes the shown
 * picture as JPEG to a local folder and records that path in LocalImagePath, which Upload sends
 * for pages that are not new. Upload sends the file in pieces on a background task and reports
 * progress through UploadPercent, IsUploading and UploadComplated on the dispatcher of the control
 * it is given.
 */
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using GalaSoft.MvvmLight;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.Upload;
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Quabetor.Modules.ResourceCenter.Models
{
    /// <summary>
    /// 绘本图片模型
    /// </summary>
    public class BookPhotoModel : ViewModelBase
    {
        #region 模型属性
        /// <summary>
        /// 编码识别码
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 原始图片
        /// </summary>
        private BitmapSource originalImageSource;
        /// <summary>
        /// 原始缩略图
        /// </summary>
        private BitmapSource originalThumbSource;
        /// <summary>
        /// 绘本图片在服务器路径
        /// </summary>
        private string imagePath;
        /// <summary>
        /// 绘本图片在服务器路径
        /// </summary>
        public string ImagePath
        {
            get { return imagePath; }
            set
            {
                imagePath = value;
                // With OnLoad, the whole image is read during EndInit, so the picture is ready as
                // soon as the setter returns. new Uri needs an absolute path or URI and throws for
                // a relative one.
                BitmapImage source = new BitmapImage();
                source.BeginInit();
                source.CacheOption = BitmapCacheOption.OnLoad;
                source.UriSource = new Uri(imagePath);
                source.EndInit();
                // Setting both the shown picture and the original drops any earlier rotation,
                // brightness change or crop, and later edits start from this picture.
                BindingImageSource = source;
                originalImageSource = source;
            }
        }
        /// <summary>
        /// 绘本图片显示图片
        /// </summary>
        private BitmapSource bindingImageSource;
        /// <summary>
        /// 绘本图片显示图片
        /// </summary>
        public BitmapSource BindingImageSource
        {
            get { return bindingImageSource; }
            set
            {
                bindingImageSource = value;
                RaisePropertyChanged("BindingImageSource");
            }
        }
        /// <summary>
        /// 显示缩略图片
        /// </summary>
        private BitmapSource thumbnail;
        /// <summary>
        /// 显示缩略图片
        /// </summary>
        public BitmapSource Thumbnail
        {
            get { return thumbnail; }
            set
            {
                thumbnail = value;
                RaisePropertyChanged("Thumbnail");
            }
        }
        /// <summary>
        /// 缩略图在服务器路径
        /// </summary>
        private string thumbnailPath;
        /// <summary>
        /// 缩略图在服务器路径
        /// </summary>
        public string ThumbnailPath
        {
            get { return thumbnailPath; }
            set
            {
                thumbnailPath = value;
                BitmapImage source = new BitmapImage();
                source.BeginInit();
                // Only the width is given, so the image is decoded 200 pixels wide and its height
                // is scaled to keep the aspect ratio; for example, a 2000×1500 page becomes
                // 200×150.
                source.DecodePixelWidth = 200;//越小越好，提高显示速度
                source.CacheOption = BitmapCacheOption.OnLoad;
                source.UriSource = new Uri(thumbnailPath);
                source.EndInit();
                // As with ImagePath, this resets both the thumbnail and its original copy, and
                // SetThumbBrightness works from that copy.
                Thumbnail = source;
                originalThumbSource = source;
            }
        }
        /// <summary>
        /// 本地图片路径
        /// </summary>
        private string localImagePath;
        /// <summary>
        /// 本地图片路径
        /// </summary>
        public string LocalImagePath
        {
            get { return localImagePath; }
            set
            {
                // Plain storage with no change notification. SaveImage sets it, and Upload reads
                // it for pages where IsNew is false.
                localImagePath = value;
            }
        }
        /// <summary>
        /// 绘本中的排序号
        /// </summary>
        private int orderNum;
        /// <summary>
        /// 绘本中的排序号
        /// </summary>
        public int OrderNum
        {
            get { return orderNum; }
            set
            {
                orderNum = value;
                RaisePropertyChanged("OrderNum");
            }
        }
        /// <summary>
        /// 是否为新拍摄图片
        /// </summary>
        public bool IsNew { get; set; }
        /// <summary>
        /// 是否已剪裁
        /// </summary>
        public bool IsCuted { get; set; }
        /// <summary>
        /// 是否已调节亮度
        /// </summary>
        public bool IsBrightnessed { get; set; }
        /// <summary>
        /// 是否已旋转
        /// </summary>
        public bool IsRotated { get; set; }

        /// <summary>
        /// 图片亮度
        /// </summary>
        private int brightness;
        /// <summary>
        /// 图片亮度
        /// </summary>
        public int Brightness
        {
            get { return brightness; }
            set
            {
                brightness = value;
                // The value is stored and the full picture is rebuilt from the original at once.
                // Only BindingImageSource raises a notification, not Brightness itself.
                SetBrightness(value);
            }
        }
        /// <summary>
        /// 图片清晰度
        /// </summary>
        private int sharpen;
        /// <summary>
        /// 图片清晰度
        /// </summary>
        public int Sharpen
        {
            get { return sharpen; }
            set
            {
                sharpen = value;
                SetSharpen(value);
            }
        }
        /// <summary>
        /// 旋转角度
        /// </summary>
        private double rotateAngle;
        /// <summary>
        /// 旋转角度
        /// </summary>
        public double RotateAngle
        {
            get { return rotateAngle; }
            set
            {
                rotateAngle = value;
                // The notification is raised before the picture is rebuilt. The angle is absolute,
                // so setting 90 and then 180 shows the original turned by 180, not 270.
                RaisePropertyChanged("RotateAngle");
                SetRotateAngle(rotateAngle);
            }
        }
        /// <summary>
        /// 是否正在上传
        /// </summary>
        private bool isUploading;
        /// <summary>
        /// 是否正在上传
        /// </summary>
        public bool IsUploading
        {
            get { return isUploading; }
            set
            {
                isUploading = value;
                RaisePropertyChanged("IsUploading");
            }
        }
        /// <summary>
        /// 是否上传完成
        /// </summary>
        private bool uploadComplated;
        /// <summary>
        /// 是否上传完成
        /// </summary>
        public bool UploadComplated
        {
            get { return uploadComplated; }
            set
            {
                uploadComplated = value;
                RaisePropertyChanged("UploadComplated");
            }
        }
        /// <summary>
        /// 上传百分比
        /// </summary>
        private double uploadPercent;
        /// <summary>
        /// 上传百分比
        /// </summary>
        public double UploadPercent
        {
            get { return uploadPercent; }
            set
            {
                // Runs from 0 to 100 as a double. Upload sets it on the UI thread after each
                // accepted piece.
                uploadPercent = value;
                RaisePropertyChanged("UploadPercent");
            }
        }
        #endregion

        #region 实体对象提供的方法

        /// <summary>
        /// 每个像素的字节数
        /// </summary>
        private const int BPP = 4;

        /// <summary>
        /// 上传本绘本图片
        /// </summary>
        /// <param name="uc"></param>
        /// <returns>返回服务器端文件路径</returns>
        public string Upload(UserControl uc)
        {
            // New pages upload ImagePath directly; other pages upload the copy written by
            // SaveImage. SaveImage must therefore run first, or LocalImagePath is null and the
            // LastIndexOf call below throws.
            string filePath = string.Empty;
            //本地创建的文件
            if (this.IsNew)
            {
                filePath = this.ImagePath;
            }
            //已编辑过，使用LocalImagePath
            else
            {
                filePath = this.LocalImagePath;
            }
            //新文件名，保留原后缀名
            string newFileName = Guid.NewGuid().ToString()+filePath.Substring(filePath.LastIndexOf("."));
            // The server name is a new GUID plus the local extension cut at the last '.', so
            // "page3.jpg" keeps ".jpg". A path with no '.' makes Substring(-1) throw.
            string serverPath = ConfigBase.SoftConfigInfo.PathDrawbook+newFileName;
            // The upload runs on a thread-pool task and the method returns serverPath at once,
            // before any piece is sent. Callers learn of the end only through IsUploading and
            // UploadComplated.
            Task.Factory.StartNew(() =>
            {
                FileSplit fileSplit = new FileSplit(filePath);
                long fileSize = fileSplit.FileSize;
                int uploadedSize = 0;
                // The offset only moves to what the server reports back in StartOffset, so the
                // server decides where the next piece starts. The loop ends once that offset
                // reaches the file size, or at the first null or unsuccessful response.
                while (uploadedSize < fileSize)
                {
                    // The third argument is 0 while data remains after this piece and 1 for the
                    // piece that reaches the end. For example, with a 250-byte file and 100-byte
                    // pieces, offsets 0 and 100 send 0 and offset 200 sends 1.
                    HttpResponseModel res = new UploadCarveFileHandler(serverPath, uploadedSize, uploadedSize + fileSplit.PieceSize < fileSize ? 0 : 1, 1).PostFile(fileSplit.GetPieceByOffset(uploadedSize), serverPath);
                    if (res != null && res.ResponseStatus == (int)ResponseStatusCode.Success)
                    {
                        FileResponseModel result = JsonHelper.ToObject<FileResponseModel>(res.Data.ToString());
                        uploadedSize = result.StartOffset;
                        // Bound properties are changed through the control's dispatcher because
                        // this code runs off the UI thread. Invoke waits until the update is done;
                        // 100 of 250 bytes gives 40.0 percent.
                        uc.Dispatcher.Invoke((Action)delegate()
                        {
                            UploadPercent = (uploadedSize * 100.0) / fileSize;
                            IsUploading = true;
                        });
                    }
                    else
                    {
                        break;
                    }
                }
            }).ContinueWith(t =>
            {
                // ContinueWith without options runs however the task ended. UploadComplated
                // therefore becomes true after the loop stops on a failed response as well as
                // after the last piece.
                uc.Dispatcher.Invoke((Action)delegate()
                {
                    IsUploading = false;
                    UploadComplated = true;
                });
            });

            //将返回服务器端路径
            return serverPath;
        }

        /// <summary>
        /// 设置图片旋转的角度
        /// </summary>
        /// <param name="angle"></param>
        private void SetRotateAngle(double angle)
        {
            // Nothing happens until ImagePath has been set, since there is no original to rotate.
            // Rotating the original rather than the shown picture drops any crop or brightness
            // change.
            if (this.originalImageSource != null)
            {
                TransformedBitmap newSource = new TransformedBitmap();
                newSource.BeginInit();
                newSource.Source = originalImageSource;
                System.Windows.Media.RotateTransform rotate = new System.Windows.Media.RotateTransform(angle);
                newSource.Transform = rotate;
                newSource.EndInit();
                this.BindingImageSource = newSource;
                this.IsRotated = true;
            }
        }
        /// <summary>
        /// 设置绘本图片亮度
        /// </summary>
        /// <param name="brightness">传递过来的是0到100之间的值</param>
        private void SetBrightness(int brightness)
        {
            // Maps the 0 to 100 input to a 0 to 255 offset with integer division; for example, 40
            // gives 40*255/100 = 102.
            brightness = brightness * 255 / 100;
            if (this.originalImageSource != null)
            {
                // Converting to Bgr32 gives four bytes per pixel whatever the source format. One
                // uint then holds one pixel, and the stride is 4 × width bytes.
                BitmapSource source = new FormatConvertedBitmap(this.originalImageSource, System.Windows.Media.PixelFormats.Bgr32, null, 0);
                int stride = source.Format.BitsPerPixel * source.PixelWidth / 8;
                uint[] pixels = new uint[stride * source.PixelHeight];
                source.CopyPixels(pixels, stride, 0);
                for (uint y = 0; y < source.PixelHeight; y++)
                {
                    for (uint x = 0; x < source.PixelWidth; x++)
                    {
                        // Each of the first three bytes gets the same offset and is clamped to
                        // 0..255; for example, 200 + 102 = 302 is stored as 255. The fourth byte
                        // is written back unchanged.
                        byte[] everyByte = BitConverter.GetBytes(pixels[y * source.PixelWidth + x]);
                        int changeR = everyByte[0] + brightness;
                        int changeG = everyByte[1] + brightness;
                        int changeB = everyByte[2] + brightness;
                        if (changeR < 0)
                            changeR = 0;
                        if (changeR > 255)
                            changeR = 255;
                        if (changeG < 0)
                            changeG = 0;
                        if (changeG > 255)
                            changeG = 255;
                        if (changeB < 0)
                            changeB = 0;
                        if (changeB > 255)
                            changeB = 255;
                        everyByte[0] = (byte)changeR;
                        everyByte[1] = (byte)changeG;
                        everyByte[2] = (byte)changeB;
                        pixels[y * source.PixelWidth + x] = BitConverter.ToUInt32(everyByte, 0);
                    }
                }
                // The adjusted pixels become a new bitmap that replaces whatever was shown. The
                // original stays as it was, so the next call starts again from it.
                this.BindingImageSource = BitmapSource.Create(source.PixelWidth, source.PixelHeight, 0, 0, System.Windows.Media.PixelFormats.Bgr32, null, pixels, stride);
                this.IsBrightnessed = true;
            }
        }
        /// <summary>
        /// 缩略图片调亮
        /// </summary>
        /// <param name="brightness"></param>
        public void SetThumbBrightness(int brightness)
        {
            // Same steps as SetBrightness, but it reads originalThumbSource and writes Thumbnail.
            // It also sets IsBrightnessed, the flag the full picture uses.
            brightness = brightness * 255 / 100;
            if (this.originalThumbSource != null)
            {
                BitmapSource source = new FormatConvertedBitmap(this.originalThumbSource, System.Windows.Media.PixelFormats.Bgr32, null, 0);
                int stride = source.Format.BitsPerPixel * source.PixelWidth / 8;
                uint[] pixels = new uint[stride * source.PixelHeight];
                source.CopyPixels(pixels, stride, 0);
                for (uint y = 0; y < source.PixelHeight; y++)
                {
                    for (uint x = 0; x < source.PixelWidth; x++)
                    {
                        byte[] everyByte = BitConverter.GetBytes(pixels[y * source.PixelWidth + x]);
                        int changeR = everyByte[0] + brightness;
                        int changeG = everyByte[1] + brightness;
                        int changeB = everyByte[2] + brightness;
                        if (changeR < 0)
                            changeR = 0;
                        if (changeR > 255)
                            changeR = 255;
                        if (changeG < 0)
                            changeG = 0;
                        if (changeG > 255)
                            changeG = 255;
                        if (changeB < 0)
                            changeB = 0;
                        if (changeB > 255)
                            changeB = 255;
                        everyByte[0] = (byte)changeR;
                        everyByte[1] = (byte)changeG;
                        everyByte[2] = (byte)changeB;
                        pixels[y * source.PixelWidth + x] = BitConverter.ToUInt32(everyByte, 0);
                    }
                }
                this.Thumbnail = BitmapSource.Create(source.PixelWidth, source.PixelHeight, 0, 0, System.Windows.Media.PixelFormats.Bgr32, null, pixels, stride);
                this.IsBrightnessed = true;
            }

        }
        /// <summary>
        /// 设置图片的清晰度
        /// </summary>
        /// <param name="degree">程度</param>
        private void SetSharpen(int degree)
        {
            if (this.originalImageSource != null)
            {
                if (degree < 1)
                {
                    degree = 1;
                }
                if (degree > 100)
                {
                    degree = 100;
                }
            }
        }

        /// <summary>
        /// 绘本图片剪裁
        /// </summary>
        /// <param name="left">左边起始位置(原图坐标系)</param>
        /// <param name="top">上边起始位置(原图坐标系)</param>
        /// <param name="width">宽度</param>
        /// <param name="height">高度</param>
        public void CutImage(double left, double top, double width, double height)
        {
            if (this.originalImageSource != null)
            {
                // Coordinates are in pixels of the original picture. Convert.ToInt32 rounds half
                // to even, so 10.5 becomes 10 and 11.5 becomes 12. Cropping the original drops any
                // rotation or brightness change.
                this.BindingImageSource = new CroppedBitmap(this.originalImageSource, new System.Windows.Int32Rect(Convert.ToInt32(left), Convert.ToInt32(top), Convert.ToInt32(width), Convert.ToInt32(height)));
                this.IsCuted = true;
            }
        }
        /// <summary>
        /// 恢复原图
        /// </summary>
        public void RestoreSource()
        {
            // Only IsCuted is reset. IsRotated and IsBrightnessed keep their values, and
            // Brightness and RotateAngle still hold the last values set.
            this.BindingImageSource = this.originalImageSource;
            this.IsCuted = false;
        }

        /// <summary>
        /// 保存图片
        /// </summary>
        public void SaveImage()
        {
            if (!Directory.Exists(ConfigBase.DrawbookPageDirectory))
            {
                Directory.CreateDirectory(ConfigBase.DrawbookPageDirectory);
            }
            // The file takes the name part of ImagePath, so saving the same page again replaces
            // the earlier file, because File.Create truncates an existing one.
            string desPath = Path.Combine(ConfigBase.DrawbookPageDirectory, Path.GetFileName(this.ImagePath));
            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
            // The shown picture is written with its current edit, encoded as JPEG whatever the
            // extension of the name.
            encoder.Frames.Add(BitmapFrame.Create(this.BindingImageSource));
            using (Stream stream = File.Create(desPath))
            {
                encoder.Save(stream);
            }
            // Upload reads this path for pages that are not new, so this call is what makes an
            // edited page ready to send.
            this.LocalImagePath = desPath;
        }
        #endregion
    }
}
