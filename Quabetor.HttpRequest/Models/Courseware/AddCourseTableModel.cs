/*
 * Holds the fields for adding one course-table entry: the entry and courseware ids, course name,
 * teacher, class and grade ids, a date and an E_Nood value.
 */
using System;

namespace Quabetor.HttpRequest.Models.Courseware
{
    public class AddCourseTableModel
    {
        public string CourseTableId { get; set; }
        public string CoursewareId { get; set; }
        public string CourseName { get; set; }
        public string TeacherId { get; set; }
        public string ClassId  { get; set; }
        public string GradeId { get; set; }
        public DateTime CourseDate { get; set; }
        public E_Nood  Nood { get; set; }
    }
}
