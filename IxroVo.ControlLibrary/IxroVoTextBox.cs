using System.Windows.Controls;

namespace IxroVo.ControlLibrary
{
    /// <summary>
    /// 文本框。调用方只用到 TextBox 自身的 Text、TextChanged、KeyUp、Focus，外观沿用 TextBox 的默认样式
    /// </summary>
    public class IxroVoTextBox : TextBox
    {
    }
}
