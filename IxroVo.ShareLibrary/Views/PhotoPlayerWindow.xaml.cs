/*
 * Shows a single image in a window sized to match its owner: callers pass the image address to
 * ShowImage, and the button click closes the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using IxroVo.CoreLibrary.PublicLib;

namespace IxroVo.ShareLibrary.Views
{
    public partial class PhotoPlayerWindow : Window
    {
        public PhotoPlayerWindow()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(PhotoPlayerWindow_Loaded);
        }

        /// <summary>
        /// Copies the owner's window state and rendered size once loaded; without an owner the
        /// window keeps the size set in XAML.
        /// </summary>
        void PhotoPlayerWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.Owner != null)
            {
                this.WindowState = this.Owner.WindowState;
                this.Width = Owner.ActualWidth;
                this.Height = Owner.ActualHeight;
            }
        }

        public void ShowImage(string iImageUrl)
        {
            ixrovoImage.EJImageUrl = iImageUrl;
        }

        private void IxroVoButtonWithImage_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
