using System.Windows.Controls;

namespace IxroVo.ControlLibrary
{
    /// <summary>
    /// 文字按钮。调用方只用到 Button 自身的 Content、Click、IsEnabled，外观沿用 Button 的默认样式
    /// </summary>
    public class IxroVoButton : Button
    {
    }
}
