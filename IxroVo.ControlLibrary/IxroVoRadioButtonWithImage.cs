/*
 * Registers image, sizing, spacing, orientation, text-layout and corner-radius dependency
 * properties on a RadioButton and keys its default style to its own type. Ten properties are
 * registered: six through static field initializers and four inside the static constructor, which
 * runs after those initializers. The CLR wrappers only forward to GetValue and SetValue, so values
 * applied through bindings, styles or triggers bypass them.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace IxroVo.ControlLibrary
{
    /// <summary>
    /// Radio button with the same added properties as IxroVoCheckButtonWithImage. Grouping and
    /// mutual exclusion come unchanged from RadioButton.
    /// </summary>
    public class IxroVoRadioButtonWithImage : RadioButton
    {
        /// <summary>
        /// The (null) literal selects the PropertyChangedCallback overload of
        /// FrameworkPropertyMetadata, so no default value is given and WPF uses the type default,
        /// which is null for ImageSource.
        /// </summary>
        public static readonly DependencyProperty EJImageSourceProperty =
           DependencyProperty.Register("EJImageSource", typeof(ImageSource), typeof(IxroVoRadioButtonWithImage),
             new FrameworkPropertyMetadata((null)));

        /// <summary>
        /// Same null default as the first image; no code here picks between the two, so any
        /// swapping belongs to the template.
        /// </summary>
        public static readonly DependencyProperty EJHotImageSourceProperty =
          DependencyProperty.Register("EJHotImageSource", typeof(ImageSource), typeof(IxroVoRadioButtonWithImage),
            new FrameworkPropertyMetadata((null)));

        /// <summary>
        /// NaN defaults leave any element whose Width or Height is bound to these auto-sized until
        /// a number is assigned.
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty =
            DependencyProperty.Register("ImageWidth", typeof(double), typeof(IxroVoRadioButtonWithImage),
              new FrameworkPropertyMetadata(double.NaN));

        public static readonly DependencyProperty ImageHeightProperty =
         DependencyProperty.Register("ImageHeight", typeof(double), typeof(IxroVoRadioButtonWithImage),
           new FrameworkPropertyMetadata(double.NaN));

        /// <summary>
        /// Through the same null-callback overload, the default becomes a zero Thickness on every
        /// side rather than null.
        /// </summary>
        public static readonly DependencyProperty SpaceMarginProperty =
         DependencyProperty.Register("SpaceMargin", typeof(Thickness), typeof(IxroVoRadioButtonWithImage),
           new FrameworkPropertyMetadata((null)));

        /// <summary>
        /// Defaults to Horizontal; the class never reads it, so only the template gives it meaning.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
           DependencyProperty.Register("Orientation", typeof(Orientation), typeof(IxroVoRadioButtonWithImage),
             new FrameworkPropertyMetadata(Orientation.Horizontal));

        /// <summary>
        /// Assigns the four static readonly fields declared at the end of the class, which have no
        /// initializers and are null until this body runs. Static field initializers run before it.
        /// </summary>
        static IxroVoRadioButtonWithImage()
        {

              // Empty PropertyMetadata, so TextDecorations defaults to null with no change
              // callback.
              TextDecorationsProperty = DependencyProperty.Register(
                          "TextDecorations", typeof(TextDecorationCollection), typeof(IxroVoRadioButtonWithImage), 
                          new PropertyMetadata());

              // TextTrimming.None means text is not cut with an ellipsis unless a value is set.
              TextTrimmingProperty = DependencyProperty.Register(
                          "TextTrimming", typeof(TextTrimming), typeof(IxroVoRadioButtonWithImage), 
                          new PropertyMetadata(TextTrimming.None));

              // NoWrap by default, so text stays on one line where the template applies it.
              TextWrappingProperty = DependencyProperty.Register(
                           "TextWrapping", typeof(TextWrapping), typeof(IxroVoRadioButtonWithImage), 
                           new PropertyMetadata(TextWrapping.NoWrap));

              // Zero radius on all four corners by default.
              CornerRadiusProperty = DependencyProperty.Register(
                           "CornerRadius", typeof(CornerRadius), typeof(IxroVoRadioButtonWithImage), 
                           new PropertyMetadata(new CornerRadius(0)));

            // Points WPF at a default style keyed to this type; without it, the RadioButton
            // template would be used and the added properties would go unbound.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IxroVoRadioButtonWithImage),
              new FrameworkPropertyMetadata(typeof(IxroVoRadioButtonWithImage)));

        }

        public ImageSource EJImageSource
        {
            get { return (ImageSource)GetValue(EJImageSourceProperty); }
            set { SetValue(EJImageSourceProperty, value); }
        }

        public ImageSource EJHotImageSource
        {
            get { return (ImageSource)GetValue(EJHotImageSourceProperty); }
            set { SetValue(EJHotImageSourceProperty, value); }
        }

        public double ImageWidth
        {
            get { return (double)GetValue(ImageWidthProperty); }
            set { SetValue(ImageWidthProperty, value); }
        }

        public double ImageHeight
        {
            get { return (double)GetValue(ImageHeightProperty); }
            set { SetValue(ImageHeightProperty, value); }
        }

        public Thickness SpaceMargin
        {
            get { return (Thickness)GetValue(SpaceMarginProperty); }
            set { SetValue(SpaceMarginProperty, value); }
        }

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public TextDecorationCollection TextDecorations
        {
            get { return (TextDecorationCollection)GetValue(TextDecorationsProperty); }
            set { SetValue(TextDecorationsProperty, value); }
        }

        public TextTrimming TextTrimming
        {
            get { return (TextTrimming)GetValue(TextTrimmingProperty); }
            set { SetValue(TextTrimmingProperty, value); }
        }

        public TextWrapping TextWrapping
        {
            get { return (TextWrapping)GetValue(TextWrappingProperty); }
            set { SetValue(TextWrappingProperty, value); }
        }

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }


        /// <summary>
        /// Assigned only by the static constructor, as static readonly fields without initializers
        /// allow.
        /// </summary>
        public static readonly DependencyProperty TextDecorationsProperty;
        public static readonly DependencyProperty TextTrimmingProperty;
        public static readonly DependencyProperty TextWrappingProperty;
        public static readonly DependencyProperty CornerRadiusProperty;
    }
}
