/*
 * Code-behind for the teacher list control. OpenSubWindow lets the host open a child window with
 * the given title when the list asks for one.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quabetor.Modules.BaseInfoManage.Views.TeacherInfo
{
    /// <summary>
    /// UCTeacherList.xaml 的交互逻辑
    /// </summary>
    public partial class UCTeacherList : UserControl
    {
        public UCTeacherList()
        {
            InitializeComponent();
        }

        // 定义打开子弹窗执行的回调方法
        public delegate void OpenSubWindowHandler(object sender, string title);

        // 打开子弹窗事件
        public event OpenSubWindowHandler OpenSubWindow;

        // 打开子弹窗事件触发函数
        public void OnOpenSubWindow(object sender, string title)
        {
            // Raised only when subscribed. The given sender is forwarded unchanged instead of
            // this, so handlers see the original source.
            if (OpenSubWindow != null)
            {
                OpenSubWindow(sender, title);
            }
        }
    }
}
