/*
 * User control for one teacher's attendance detail over a date range. It loads its XAML and then
 * stores the teacher id plus start and end dates in read-write properties backed by private
 * fields.
 */
using IxroVo.ControlLibrary;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.TeacherAttend;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Quabetor.Modules.TeacherAttend.Views.AttendStatistics
{
    /// <summary>
    /// UCTeacherAttendDetail.xaml 的交互逻辑
    /// </summary>
    public partial class UCTeacherAttendDetail : UserControl
    {
        private string m_teacherId = string.Empty;
        private DateTime m_startDate;
        private DateTime m_endDate;

        /// <summary>
        /// Both dates are stored exactly as passed, with no ordering check, so a start date later
        /// than the end date is kept as is.
        /// </summary>
        public UCTeacherAttendDetail(string teacherId, DateTime startDate, DateTime endDate)
        {
            InitializeComponent();

            TeacherId = teacherId;
            StartDate = startDate;
            EndDate = endDate;
        }

        public string TeacherId
        {
            get { return m_teacherId; }
            set { m_teacherId = value; }
        }

        public DateTime StartDate
        {
            get { return m_startDate; }
            set { m_startDate = value; }
        }

        public DateTime EndDate
        {
            get { return m_endDate; }
            set { m_endDate = value; }
        }
    }
}
