/*
 * Grade-list control that exposes a GradeChanged event. Public OnGradeChanged raises it with the
 * control as sender, so code that knows the grade changed triggers it.
 */
using System.Windows.Controls;

namespace Quabetor.Modules.BaseInfoManage.Views.ClassInfo
{
    /// <summary>
    /// UCGradeList.xaml 的交互逻辑
    /// </summary>
    public partial class UCGradeList : UserControl
    {
        public UCGradeList()
        {
            InitializeComponent();
        }

        // 定义年级变化时执行的回调方法
        public delegate void GradeChangedHandler(object sender);

        // 年级变化事件
        public event GradeChangedHandler GradeChanged;

        // 年级变化事件触发函数
        public void OnGradeChanged()
        {
            // With no subscribers the event is null and raising it is skipped.
            if (GradeChanged != null)
            {
                GradeChanged(this);
            }
        }
    }
}
