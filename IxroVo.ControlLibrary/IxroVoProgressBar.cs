/*
 * Changes only this type's default values: indeterminate, 300 wide and 16 high. A style or a local
 * value set by a caller still overrides them.
 */
using System.Windows;
using System.Windows.Controls;

namespace IxroVo.ControlLibrary
{
    /// <summary>
    /// 加载中的进度条：不知道进度，默认以不确定模式滚动，调用方只切换它所在遮罩层的显示
    /// </summary>
    public class IxroVoProgressBar : ProgressBar
    {
        static IxroVoProgressBar()
        {
            IsIndeterminateProperty.OverrideMetadata(typeof(IxroVoProgressBar), new FrameworkPropertyMetadata(true));
            // 放在整窗遮罩里时居中显示一条，不铺满遮罩
            WidthProperty.OverrideMetadata(typeof(IxroVoProgressBar), new FrameworkPropertyMetadata(300.0));
            HeightProperty.OverrideMetadata(typeof(IxroVoProgressBar), new FrameworkPropertyMetadata(16.0));
        }
    }
}
