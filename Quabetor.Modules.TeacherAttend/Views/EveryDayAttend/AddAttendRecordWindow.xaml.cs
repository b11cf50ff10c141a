/*
 * Sets up a window for adding one teacher's attendance record. The record type and the teacher id
 * are kept on public settable properties, and the window title is chosen from the type.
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
    /// AddAttendRecordWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddAttendRecordWindow : Window
    {
        /// <summary>
        /// 数据类型
        /// </summary>
        public int DataType { get; set; }
        /// <summary>
        /// 教师id
        /// </summary>
        public string TeacherId { get; set; }

        public AddAttendRecordWindow(int type, string teacherId)
        {
            InitializeComponent();

            this.DataType = type;

            // Only 0 gets the overtime title. Every other value, such as 1 or -1, gets the
            // business-trip title, so no type is rejected here.
            if (type == 0)
            {
                this.Title = "新增加班记录";
            }
            else
            {
                this.Title = "新增出差记录";
            }

            TeacherId = teacherId;
        }
    }
}
