/*
 * User control for teacher attendance statistics. It loads its XAML and exposes an OpenSubWindow
 * event carrying a title, so a host can open a secondary view when the control requests it.
 */
using IxroVo.ControlLibrary;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.TeacherAttend;
using System.Windows;
using System.Windows.Controls;

namespace Quabetor.Modules.TeacherAttend.Views.AttendStatistics
{
    /// <summary>
    /// UCTeacherAttendanceStatistics.xaml 的交互逻辑
    /// </summary>
    public partial class UCTeacherAttendanceStatistics : UserControl
    {
        public UCTeacherAttendanceStatistics()
        {
            InitializeComponent();
        }

        public delegate void OpenSubWindowHandler(object sender, string title);

        public event OpenSubWindowHandler OpenSubWindow;

        /// <summary>
        /// Forwards the caller's sender rather than this control, and does nothing when no handler
        /// is subscribed.
        /// </summary>
        public void OnOpenSubWindow(object sender, string title)
        {
            if (OpenSubWindow != null)
                OpenSubWindow(sender, title);
        }
    }
}
