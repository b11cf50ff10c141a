/*
 * Builds a window for adding a leave record for one teacher. The constructor only loads the markup
 * and keeps the teacher id on a public settable property.
 */
using IxroVo.ControlLibrary;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.TeacherAttend;
using System.Windows;
using System.Windows.Controls;

namespace Quabetor.Modules.TeacherAttend.Views.EveryDayAttend
{
    /// <summary>
    /// AddLeaveRecordWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddLeaveRecordWindow : Window
    {
        /// <summary>
        /// 教师id
        /// </summary>
        public string TeacherId { get; set; }

        public AddLeaveRecordWindow(string teacherId)
        {
            InitializeComponent();

            // The id is stored as given, with no check for null or empty.
            TeacherId = teacherId;
        }
    }
}
