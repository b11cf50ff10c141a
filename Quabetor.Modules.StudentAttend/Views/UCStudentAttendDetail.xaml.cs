/*
 * Detail control for one student's attendance. It keeps the year and class ids and hands the
 * student list and the chosen student to the view model set as its DataContext.
 */
using Quabetor.HttpRequest.Models.StudentAttend;
using Quabetor.Modules.StudentAttend.ViewModels;
using System.Collections.Generic;

namespace Quabetor.Modules.StudentAttend.Views
{
    public partial class UCStudentAttendDetail
    {
        public string YearId { get; set; }
        public string ClassId { get; set; }
        public UCStudentAttendDetail(string yearId,string classId, List<StudentAttendStatisticsModel> studentList,
            StudentAttendStatisticsModel student)
        {
            InitializeComponent();
            YearId = yearId;
            ClassId = classId;
            // The cast relies on InitializeComponent having set a UCStudentAttendDetailViewModel
            // as DataContext.
            var viewModal = (UCStudentAttendDetailViewModel)this.DataContext;
            viewModal.StudentList = studentList;
            viewModal.SelectedStudent = student;
        }
    }
}
