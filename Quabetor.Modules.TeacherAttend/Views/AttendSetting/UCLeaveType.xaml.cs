/*
 * Code-behind with no logic of its own: the constructor only builds the leave type view from its
 * XAML.
 */
using System.Windows.Controls;

namespace Quabetor.Modules.TeacherAttend.Views.AttendSetting
{
    /// <summary>
    /// UCLeaveType.xaml 的交互逻辑（请假类型）
    /// </summary>
    public partial class UCLeaveType : UserControl
    {
        public UCLeaveType()
        {
            InitializeComponent();
        }
    }
}
