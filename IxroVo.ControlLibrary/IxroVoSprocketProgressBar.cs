/*
 * A control with no behaviour of its own. Overriding the default style key makes WPF find its look
 * in the theme dictionary under this type.
 */
using System.Windows;
using System.Windows.Controls;

namespace IxroVo.ControlLibrary
{
    /// <summary>
    /// 加载等待图标：显示时一圈齿状圆环不停旋转（见 Themes/Generic.xaml），调用方只切换 Visibility
    /// </summary>
    public class IxroVoSprocketProgressBar : Control
    {
        static IxroVoSprocketProgressBar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IxroVoSprocketProgressBar), new FrameworkPropertyMetadata(typeof(IxroVoSprocketProgressBar)));
        }
    }
}
