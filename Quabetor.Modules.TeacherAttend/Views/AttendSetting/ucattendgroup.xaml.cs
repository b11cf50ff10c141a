/*
 * Hosts a user control that exposes an OpenSubWindow event, which carries a sender and a title,
 * and a method that raises it.
 */
using IxroVo.ControlLibrary;
using Quabetor.HttpRequest.Models.TeacherAttend;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;

namespace Quabetor.Modules.TeacherAttend.Views.AttendSetting
{
    /// <summary>
    /// UCAttendGroup.xaml 的交互逻辑
    /// </summary>
    public partial class UCAttendGroup : UserControl
    {
        /// <summary>
        /// 打开子窗口事件
        /// </summary>
        public delegate void OpenSubWindowHandler(object sender, string title);
        public event OpenSubWindowHandler OpenSubWindow;
        public void OnOpenSubWindow(object sender, string title)
        {
            // The null check skips raising the event when no handler is subscribed.
            if (OpenSubWindow != null)
            {
                OpenSubWindow(sender, title);
            }
        }
        public UCAttendGroup()
        {
            InitializeComponent();
        }
    }
}
