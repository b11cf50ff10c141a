/*
 * User control for leave records that stores the department, class and attendance-group ids passed
 * to its constructor, after loading its XAML. Each id is a plain read-write property over a
 * backing field that starts as an empty string, so the values can be changed after construction.
 */
using IxroVo.ControlLibrary;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.TeacherAttend;
using System.Windows;
using System.Windows.Controls;

namespace Quabetor.Modules.TeacherAttend.Views.AttendStatistics
{
    /// <summary>
    /// UCLeaveRecord.xaml 的交互逻辑
    /// </summary>
    public partial class UCLeaveRecord : UserControl
    {
        private string m_departmentId = string.Empty;
        private string m_classId = string.Empty;
        private string m_attendGroupId = string.Empty;

        /// <summary>
        /// Arguments are stored exactly as given with no validation, so a null argument replaces
        /// the empty-string default with null.
        /// </summary>
        public UCLeaveRecord(string departmentId, string classId, string attendGroupId)
        {
            InitializeComponent();

            DepartmentId = departmentId;
            ClassId = classId;
            AttendGroupId = attendGroupId;
        }

        public string DepartmentId
        {
            get { return m_departmentId; }
            set { m_departmentId = value; }
        }

        public string ClassId
        {
            get { return m_classId; }
            set { m_classId = value; }
        }

        public string AttendGroupId
        {
            get { return m_attendGroupId; }
            set { m_attendGroupId = value; }
        }
    }
}
