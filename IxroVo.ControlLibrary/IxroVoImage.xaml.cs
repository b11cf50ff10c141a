/*
 * Shows an image inside a user control and loads it by URL through a shared queue. On Loaded, and
 * on later EJImageUrl changes, the control wraps its inner PART_Image, the URL and
 * DecodePixelWidth in an ImageQueueInfo. It sets that as the ImageDecoder.Source attached
 * property, and that property's change callback hands the info to ImageQueue. When ImageQueue
 * raises OnComplate, ImageDecoder applies the bitmap only if the Image still expects that URL,
 * hides the first Border in a parent Grid and pumps the dispatcher. Rotating reloads the URL
 * directly with a rotation, and the mouse overrides tell clicks from drags.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;

namespace IxroVo.ControlLibrary
{
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;

    /// <summary>
    /// IxroVoImage.xaml 的交互逻辑
    /// </summary>
    public partial class IxroVoImage : UserControl
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
            "Source", typeof(ImageSource), typeof(IxroVoImage), new PropertyMetadata(null, SourcePropertyChanged));

        /// <summary>
        /// Copies a new Source straight onto the inner PART_Image; the null check skips the copy
        /// while that named element does not exist yet.
        /// </summary>
        private static void SourcePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            IxroVoImage c = (IxroVoImage)obj;
            ImageSource newValue = (ImageSource)e.NewValue;
            if (c.PART_Image != null)
                c.PART_Image.Source = newValue;
        }

        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public static readonly DependencyProperty StretchProperty =
            DependencyProperty.Register("Stretch", typeof(Stretch), typeof(IxroVoImage),
            new PropertyMetadata(Stretch.Uniform));

        public Stretch Stretch
        {
            get { return (Stretch)GetValue(StretchProperty); }
            set { SetValue(StretchProperty, value); }
        }

        public static readonly DependencyProperty EJImageUrlProperty =
            DependencyProperty.Register("EJImageUrl", typeof(string), typeof(IxroVoImage),
            new PropertyMetadata(EJImageUrlPropertyChanged));

        public string EJImageUrl
        {
            get { return (string)GetValue(EJImageUrlProperty); }
            set { SetValue(EJImageUrlProperty, value); }
        }

        private static void EJImageUrlPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            IxroVoImage c = (IxroVoImage)obj;
            // Acts only after Loaded; a URL set earlier is not lost, because IxroVoImage_Loaded
            // reads the current value.
            if (c.IsLoaded)
            {
                string URL = (string)e.NewValue;
                // A new ImageQueueInfo on each call differs from the old value by reference, so
                // ImageDecoder's change callback fires and queues a request even when the URL is
                // unchanged.
                ImageDecoder.SetSource(c.PART_Image, new ImageQueueInfo() { image = c.PART_Image, url = URL, decodePixelWidth = c.DecodePixelWidth });
            }
        }

        /// <summary>
        /// Defaults to 200 and is sent with every queued request as decodePixelWidth; Rotating does
        /// not use it.
        /// </summary>
        public static readonly DependencyProperty DecodePixelWidthProperty =
            DependencyProperty.Register("DecodePixelWidth", typeof(Int32), typeof(IxroVoImage),
            new PropertyMetadata(200));

        public Int32 DecodePixelWidth
        {
            get { return (Int32)GetValue(DecodePixelWidthProperty); }
            set { SetValue(DecodePixelWidthProperty, value); }
        }

        public static readonly DependencyProperty EJImageSourceProperty =
            DependencyProperty.Register("EJImageSource", typeof(ImageSource), typeof(IxroVoImage),
            new FrameworkPropertyMetadata((PropertyChangedCallback)null));

        public ImageSource EJImageSource
        {
            get { return (ImageSource)GetValue(EJImageSourceProperty); }
            set { SetValue(EJImageSourceProperty, value); }
        }

        public static readonly DependencyProperty EJImageFailedProperty =
            DependencyProperty.Register("EJImageFailed", typeof(ImageSource), typeof(IxroVoImage),
            new FrameworkPropertyMetadata((PropertyChangedCallback)null));

        public ImageSource EJImageFailed
        {
            get { return (ImageSource)GetValue(EJImageFailedProperty); }
            set { SetValue(EJImageFailedProperty, value); }
        }

        /// <summary>
        /// Running total of rotation, kept across Rotating calls.
        /// </summary>
        int rotateAngle;
        /// <summary>
        /// Mouse-down position relative to the root element, compared with the mouse-up position to
        /// tell a click from a drag.
        /// </summary>
        Point startPoint;
        /// <summary>
        /// Set only by a mouse-down on this control, so a mouse-up with no matching down is treated
        /// as handled.
        /// </summary>
        bool isMove;

        public IxroVoImage()
        {
            InitializeComponent();
            // Loading waits for Loaded so the request uses EJImageUrl and DecodePixelWidth as set
            // by XAML or bindings, not the values present during construction.
            this.Loaded += new RoutedEventHandler(IxroVoImage_Loaded);
            // Subscribes only after InitializeComponent, which is what creates PART_Image.
            PART_Image.MouseLeftButtonUp += new MouseButtonEventHandler(PART_Image_MouseLeftButtonUp);
        }

        void IxroVoImage_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on every Loaded, so a control that is removed and attached again queues its URL
            // again.
            ImageDecoder.SetSource(PART_Image, new ImageQueueInfo() { image = PART_Image, url = EJImageUrl, decodePixelWidth = DecodePixelWidth });
        }

        void PART_Image_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Forwards the inner image's button-up to this control's preview override with the
            // same event arguments.
            this.OnPreviewMouseLeftButtonUp(e);
        }

        /// <summary>
        /// 图片旋转
        /// </summary>
        /// <param name="iRotateAngle">0  --> 90 角度每次递增90，如果为 -90 则递增减90，如果为0则恢复原有角度</param>
        public int Rotating(int iRotateAngle)
        {
            // Builds a new bitmap from EJImageUrl rather than rotating the one on display, so
            // EJImageUrl must be set; a null URL makes the Uri constructor throw.
            BitmapImage bit = new System.Windows.Media.Imaging.BitmapImage();
            bit.BeginInit();
            // OnLoad decodes the whole image during EndInit, so the bitmap is complete before it
            // is cloned and shown.
            bit.CacheOption = BitmapCacheOption.OnLoad;
            bit.UriSource = new Uri(EJImageUrl, UriKind.RelativeOrAbsolute);

            rotateAngle += iRotateAngle;
            // Example: starting at 0, Rotating(-90) gives -90 + 360 = 270, and 270 % 360 selects
            // Rotate270; Rotating(90) next gives 270 + 90 + 360 = 720, and 720 % 360 selects
            // Rotate0.
            rotateAngle += 360;  //保证角度值一定为正
            int rotate_Value = rotateAngle % 360;
            // Only exact multiples of 90 map to a rotation; any other remainder leaves Rotation at
            // its default, Rotate0.
            if (rotate_Value == 0)
            {
                bit.Rotation = Rotation.Rotate0;
            }
            else if (rotate_Value == 90)
            {
                bit.Rotation = Rotation.Rotate90;
            }
            else if (rotate_Value == 180)
            {
                bit.Rotation = Rotation.Rotate180;
            }
            else if (rotate_Value == 270)
            {
                bit.Rotation = Rotation.Rotate270;
            }
            bit.EndInit();
            PART_Image.Source = bit.Clone();
            // Returns the running field after both additions, not the reduced rotate_Value.
            return rotateAngle;
        }

        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            startPoint = e.GetPosition(null);
            isMove = true;
            base.OnMouseLeftButtonDown(e);
        }

        protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            if (isMove)
            {
                isMove = false;
                Point endPoint = e.GetPosition(null);
                Double x = endPoint.X - startPoint.X;
                Double y = endPoint.Y - startPoint.Y;
                // A release within 5 units of the press on both axes counts as a click and is left
                // unhandled so it keeps routing. For example, a move of (3, -4) is a click, while
                // (6, 0) is a drag.
                if (Math.Abs(x) <= 5 && Math.Abs(y) <= 5)
                {
                    e.Handled = false;
                }
                else
                {
                    e.Handled = true;
                }
            }
            else
            {
                // A button-up with no earlier press on this control is swallowed.
                e.Handled = true;
            }
            base.OnMouseLeftButtonUp(e);
        }
    }

    /// <summary>
    /// Links Image elements to ImageQueue: the attached Source property records which request an
    /// Image expects, and each result from the queue is checked against it.
    /// </summary>
    public static class ImageDecoder
    {
        public static readonly DependencyProperty SourceProperty =
                DependencyProperty.RegisterAttached(
                "Source",
                typeof(ImageQueueInfo),
                typeof(ImageDecoder),
                new PropertyMetadata(OnSourceWithSourceChanged));

        /// <summary>
        /// Returns null for a null image; SetSource likewise ignores a null image.
        /// </summary>
        public static ImageQueueInfo GetSource(Image image)
        {
            if (image != null)
                return (ImageQueueInfo)image.GetValue(SourceProperty);
            return null;
        }

        public static void SetSource(Image image, ImageQueueInfo value)
        {
            if (image != null)
            {
                image.SetValue(SourceProperty, value);
            }
        }

        static ImageDecoder()
        {
            // Subscribes once, before any member of this class is first used; all results from the
            // queue pass through this one handler.
            ImageQueue.OnComplate += new ImageQueue.ComplateDelegate(ImageQueue_OnComplate);
        }

        static void ImageQueue_OnComplate(Image i, string u, BitmapImage b)
        {
            // Drops a result whose URL no longer matches the Image's current request, so a slow
            // result for an old URL cannot overwrite a newer one.
            if (GetSource(i).url == u)
            {
                i.Source = b.Clone();
                //下面的作用，如果上面是一个网格 下面的Border是阴影 则在这里可以控制 阴影是否要显示
                if (i.Parent is Grid)
                {
                    // Only the first Border in the parent Grid is hidden. In IxroVoImage that is
                    // "bd", which stays visible until an image arrives.
                    foreach (var itemChild in (i.Parent as Grid).Children)
                    {
                        if (itemChild is Border)
                        {
                            if (itemChild != null)
                                (itemChild as Border).Visibility = Visibility.Hidden;
                            break;
                        }
                    };
                }

                // Pumps the dispatcher until Background-priority work runs, so pending layout and
                // rendering happen before the handler returns.
                DoEvents();//刷新窗体
            }
        }

        private static void OnSourceWithSourceChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            // Every change queues a request, including a new object that carries the same URL.
            ImageQueue.Queue((ImageQueueInfo)e.NewValue);
        }

        private static void DoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(ExitFrames), frame);
            // PushFrame blocks in a nested message loop until ExitFrames clears Continue.
            Dispatcher.PushFrame(frame);
        }

        private static object ExitFrames(object f)
        {
            ((DispatcherFrame)f).Continue = false;
            return null;
        }
    }

    /// <summary>
    /// 图片发送队列
    /// </summary>
    public class ImageQueueInfo
    {
        /// <summary>
        /// The element that receives the bitmap; ImageQueue_OnComplate reads this element's
        /// attached Source to check that the result still applies.
        /// </summary>
        public Image image { get; set; }
        public int decodePixelWidth { get; set; }
        public string url { get; set; }
    }
}
