/*
 * A modal message window. Its text, title, icon and the visibility of its four buttons are set
 * through wrapper properties before it is shown. Each button's click handler records its own
 * result and closes the window, so the caller reads Result once the window has closed.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace IxroVo.ControlLibrary
{
    /// <summary>
    /// IxroVoMessageBox.Show 打开的模态框：按钮的显示由 Show 设置，点击的按钮写入 Result 后关闭
    /// </summary>
    public partial class IxroVoMessageBoxWindow : Window
    {
        /// <summary>
        /// 直接关闭窗口时保持 None
        /// </summary>
        public IxroVoMessageBoxResult Result;

        public IxroVoMessageBoxWindow()
        {
            InitializeComponent();
            Result = IxroVoMessageBoxResult.None;
        }

        /// <summary>
        /// Each wrapper reads and writes a named element directly, so it works only after
        /// InitializeComponent has run in the constructor.
        /// </summary>
        public string MessageBoxText
        {
            get { return txtContent.Text; }
            set { txtContent.Text = value; }
        }

        public string MessageBoxTitle
        {
            get { return Title; }
            set { Title = value; }
        }

        public double ImageHeight
        {
            get { return img.Height; }
            set { img.Height = value; }
        }

        /// <summary>
        /// 图标路径，如 "/IxroVo.ThemeLibrary;component/Images/2-36.png"
        /// </summary>
        public string ImagePath
        {
            get { return img.Source == null ? null : img.Source.ToString(); }
            // Null or empty clears the icon. Any other string is parsed as a relative or absolute
            // URI, so component pack paths are accepted.
            set { img.Source = string.IsNullOrEmpty(value) ? null : new BitmapImage(new Uri(value, UriKind.RelativeOrAbsolute)); }
        }

        public Visibility OKButtonVisibility
        {
            get { return btnOK.Visibility; }
            set { btnOK.Visibility = value; }
        }

        public Visibility CancelButtonVisibility
        {
            get { return btnCancel.Visibility; }
            set { btnCancel.Visibility = value; }
        }

        public Visibility YesButtonVisibility
        {
            get { return btnYes.Visibility; }
            set { btnYes.Visibility = value; }
        }

        public Visibility NoButtonVisibility
        {
            get { return btnNo.Visibility; }
            set { btnNo.Visibility = value; }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Result is written before Close so that it is already set when the modal window
            // finishes closing.
            Result = IxroVoMessageBoxResult.OK;
            Close();
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            Result = IxroVoMessageBoxResult.Yes;
            Close();
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            Result = IxroVoMessageBoxResult.No;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Result = IxroVoMessageBoxResult.Cancel;
            Close();
        }
    }
}
