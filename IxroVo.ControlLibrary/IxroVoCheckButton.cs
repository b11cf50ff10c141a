/*
 * Defines a CheckBox subclass with two image dependency properties, one for the checked state and
 * one for the unchecked state. It points WPF at a default style keyed by this type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace IxroVo.ControlLibrary
{
    public class IxroVoCheckButton : CheckBox
    {
        /// <summary>
        /// Passing null metadata registers it with no default and no callback, so it reads null
        /// until set and the class never reacts to changes.
        /// </summary>
        public static readonly DependencyProperty EjCheckImageProperty =
            DependencyProperty.Register("EjCheckImage", typeof(ImageSource), typeof(IxroVoCheckButton), null);

        public ImageSource EjCheckImage
        {
            get { return (ImageSource)GetValue(EjCheckImageProperty); }
            set { SetValue(EjCheckImageProperty, value); }
        }

        public static readonly DependencyProperty EjUnCheckImageProperty =
            DependencyProperty.Register("EjUnCheckImage", typeof(ImageSource), typeof(IxroVoCheckButton), null);

        public ImageSource EjUnCheckImage
        {
            get { return (ImageSource)GetValue(EjUnCheckImageProperty); }
            set { SetValue(EjUnCheckImageProperty, value); }
        }

        static IxroVoCheckButton()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(IxroVoCheckButton),
                new FrameworkPropertyMetadata(typeof(IxroVoCheckButton)));
        }
    }
}
