/*
 * Code-behind with no logic of its own: the constructor only builds the work shift view from its
 * XAML.
 */
using System.Windows.Controls;

namespace Quabetor.Modules.TeacherAttend.Views.AttendSetting
{
    /// <summary>
    /// UCWorkTime.xaml 的交互逻辑（班次设置）
    /// </summary>
    public partial class UCWorkTime : UserControl
    {
        public UCWorkTime()
        {
            InitializeComponent();
        }
    }
}
