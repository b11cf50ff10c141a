using System.Windows;
using System.Windows.Controls;

namespace Quabetor.Modules.TeacherAttend.Views.AttendSetting
{
    /// <summary>
    /// UCAttendSetting.xaml 的交互逻辑
    /// </summary>
    public partial class UCAttendSetting : UserControl
    {
        /// <summary>
        /// 打开子窗口事件
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="title">标题</param>
        public delegate void OpenSubWindowHandler(object sender, string title);

        /// <summary>
        /// 当打开子窗口时引发
        /// </summary>
        public event OpenSubWindowHandler OpenSubWindow;


        /// <summary>
        /// 打开子窗口
        /// </summary>
        /// <param name="sender">事件源.</param>
        /// <param name="title">标题</param>
        public void OnOpenSubWindow(object sender, string title)
        {
            // The event is raised only when a handler is attached. With no subscriber, the call is
            // a no-op and throws nothing.
            if (OpenSubWindow != null)
            {
                OpenSubWindow(sender, title);
            }
        }
        /// <summary>
        /// The tab layout and the three child controls come entirely from the XAML. This
        /// constructor only loads it.
        /// </summary>
        public UCAttendSetting()
        {
            InitializeComponent();
        }
    }
}
