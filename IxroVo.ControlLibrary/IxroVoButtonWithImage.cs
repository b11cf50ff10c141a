/*
 * Defines a Button subclass that carries image, image-size, spacing, layout, text-appearance and
 * corner settings as dependency properties. None of these registrations has a change callback, so
 * the class runs no code when a value changes. A value takes effect only where a style or template
 * binds to it. The static constructor points WPF at a default style keyed by this type.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace IxroVo.ControlLibrary
{
    /// <summary>
    /// Adds no behaviour to Button beyond storing these values; clicking, commands and content all
    /// come from the base class.
    /// </summary>
    public class IxroVoButtonWithImage : Button
    {
        /// <summary>
        /// The metadata gives no default value, so this reads null until it is set.
        /// </summary>
        public static readonly DependencyProperty EJImageSourceProperty =
            DependencyProperty.Register("EJImageSource", typeof(ImageSource), typeof(IxroVoButtonWithImage),
            new FrameworkPropertyMetadata((PropertyChangedCallback)null));

        public ImageSource EJImageSource
        {
            get { return (ImageSource)GetValue(EJImageSourceProperty); }
            set { SetValue(EJImageSourceProperty, value); }
        }

        /// <summary>
        /// Works like EJImageSource and also reads null until assigned; nothing in this class
        /// chooses between the two images.
        /// </summary>
        public static readonly DependencyProperty EJHotImageSourceProperty =
            DependencyProperty.Register("EJHotImageSource", typeof(ImageSource), typeof(IxroVoButtonWithImage),
            new FrameworkPropertyMetadata((PropertyChangedCallback)null));

        public ImageSource EJHotImageSource
        {
            get { return (ImageSource)GetValue(EJHotImageSourceProperty); }
            set { SetValue(EJHotImageSourceProperty, value); }
        }

        /// <summary>
        /// Overriding DefaultStyleKey makes WPF look for the default style keyed by this type
        /// instead of Button's; without it the control would render with Button's look.
        /// </summary>
        static IxroVoButtonWithImage()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(IxroVoButtonWithImage),
                new FrameworkPropertyMetadata(typeof(IxroVoButtonWithImage)));
        }

        /// <summary>
        /// 图标宽
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty =
            DependencyProperty.Register("ImageWidth", typeof(Double), typeof(IxroVoButtonWithImage),
            new FrameworkPropertyMetadata(Double.NaN));

        /// <summary>
        /// 图标宽
        /// </summary>
        public Double ImageWidth
        {
            // Defaults to Double.NaN rather than 0. That is the value WPF's Width and Height treat
            // as unset, so binding an element's Width to it leaves that element auto-sized until a
            // number is given.
            get { return (Double)GetValue(ImageWidthProperty); }
            set { SetValue(ImageWidthProperty, value); }
        }

        /// <summary>
        /// 图标高
        /// </summary>
        public static readonly DependencyProperty ImageHeightProperty =
            DependencyProperty.Register("ImageHeight", typeof(Double), typeof(IxroVoButtonWithImage),
            new FrameworkPropertyMetadata(Double.NaN));

        /// <summary>
        /// 图标高
        /// </summary>
        public Double ImageHeight
        {
            // Also defaults to Double.NaN and is independent of ImageWidth, so setting only one
            // leaves the other unset.
            get { return (Double)GetValue(ImageHeightProperty); }
            set { SetValue(ImageHeightProperty, value); }
        }

        /// <summary>
        /// 外边距
        /// </summary>
        public static readonly DependencyProperty SpaceMarginProperty =
            DependencyProperty.Register("SpaceMargin", typeof(Thickness), typeof(IxroVoButtonWithImage),
            new FrameworkPropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// 外边距
        /// </summary>
        public Thickness SpaceMargin
        {
            // A value type registered without a default, so it reads as a Thickness of zero on all
            // four sides until set.
            get { return (Thickness)GetValue(SpaceMarginProperty); }
            set { SetValue(SpaceMarginProperty, value); }
        }

        ///<summary>  
        ///Orientation依赖属性  
        ///</summary>  
        public static readonly DependencyProperty OrientationProperty =
        DependencyProperty.Register("Orientation", typeof(Orientation), typeof(IxroVoButtonWithImage),
        new FrameworkPropertyMetadata(Orientation.Horizontal));

        /// <summary>
        /// Defaults to Horizontal; Button has no Orientation of its own, so this is a new property
        /// rather than an override.
        /// </summary>
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// Registered on this type rather than added as an owner of TextBlock's property, so it
        /// neither inherits nor shares a value with any TextBlock; it reads null until set.
        /// </summary>
        public static readonly DependencyProperty TextDecorationsProperty =
        DependencyProperty.Register(
            "TextDecorations",
            typeof(TextDecorationCollection),
            typeof(IxroVoButtonWithImage),
            new PropertyMetadata());

        public TextDecorationCollection TextDecorations
        {
            get
            {
                return (TextDecorationCollection)GetValue(TextDecorationsProperty);
            }
            set
            {
                SetValue(TextDecorationsProperty, value);
            }
        }

        /// <summary>
        /// Defaults to None, so text is not cut short with an ellipsis unless a caller changes it;
        /// like the other text properties, this is a separate registration.
        /// </summary>
        public static readonly DependencyProperty TextTrimmingProperty =
        DependencyProperty.Register(
            "TextTrimming",
            typeof(TextTrimming),
            typeof(IxroVoButtonWithImage),
            new PropertyMetadata(TextTrimming.None));

        public TextTrimming TextTrimming
        {
            get
            {
                return (TextTrimming)GetValue(TextTrimmingProperty);
            }
            set
            {
                SetValue(TextTrimmingProperty, value);
            }
        }

        /// <summary>
        /// Defaults to NoWrap and is registered separately from TextBlock's property of the same
        /// name.
        /// </summary>
        public static readonly DependencyProperty TextWrappingProperty =
        DependencyProperty.Register(
            "TextWrapping",
            typeof(TextWrapping),
            typeof(IxroVoButtonWithImage),
            new PropertyMetadata(TextWrapping.NoWrap));

        public TextWrapping TextWrapping
        {
            get
            {
                return (TextWrapping)GetValue(TextWrappingProperty);
            }
            set
            {
                SetValue(TextWrappingProperty, value);
            }
        }

        /// <summary>
        /// Defaults to CornerRadius(0), a radius of zero on all four corners, which gives square
        /// corners.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
        DependencyProperty.Register(
            "CornerRadius",
            typeof(CornerRadius),
            typeof(IxroVoButtonWithImage),
            new PropertyMetadata(new CornerRadius(0)));

        public CornerRadius CornerRadius
        {
            get
            {
                return (CornerRadius)GetValue(CornerRadiusProperty);
            }
            set
            {
                SetValue(CornerRadiusProperty, value);
            }
        }
    }
}
