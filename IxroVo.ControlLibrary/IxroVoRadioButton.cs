/*
 * A RadioButton with two image properties for its checked and unchecked states; nothing in this
 * class reads them, it only stores them for its style.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Interop;

namespace IxroVo.ControlLibrary
{
    public class IxroVoRadioButton : RadioButton
    {
        /// <summary>
        /// 选中状态背景图片
        /// </summary>
        public static readonly DependencyProperty EjCheckImageProperty = DependencyProperty.Register("EjCheckImage", typeof(ImageSource), typeof(IxroVoRadioButton), null);
        /// <summary>
        /// 未选中状态背景图片
        /// </summary>
        public static readonly DependencyProperty EjUnCheckImageProperty = DependencyProperty.Register("EjUnCheckImage", typeof(ImageSource), typeof(IxroVoRadioButton), null);
        /// <summary>
        /// 选中状态背景图片
        /// </summary>
        public ImageSource EjCheckImage
        {
            // Both image properties are registered without metadata, so they default to null and
            // have no change callback.
            get { return (ImageSource)this.GetValue(EjCheckImageProperty); }
            set { this.SetValue(EjCheckImageProperty, value); }
        }
        /// <summary>
        /// 未选中状态背景图片
        /// </summary>
        public ImageSource EjUnCheckImage
        {
            get { return (ImageSource)this.GetValue(EjUnCheckImageProperty); }
            set { this.SetValue(EjUnCheckImageProperty, value); }
        }

        public IxroVoRadioButton()
        {
            // Makes WPF look for a theme style keyed by IxroVoRadioButton instead of the
            // RadioButton style.
            this.DefaultStyleKey = typeof(IxroVoRadioButton);
        }
    }
}
