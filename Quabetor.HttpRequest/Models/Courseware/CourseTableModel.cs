/*
 * Holds one course-table entry: the course id and name, its courseware id, a date, an E_Nood value
 * and whether a teacher arranged it.
 */
using System;

namespace Quabetor.HttpRequest.Models.Courseware
{
    public class CourseTableModel
    {
        public string CourseId { get; set; }
        public string CourseName { get; set; }
        public string CoursewareId { get; set; }
        public DateTime CourseDate { get; set; }
        public E_Nood Nood { get; set; }
        /// <summary>
        /// 是否是老师安排的课程，0:否， 1:是
        /// </summary>
        public int IsTeacherArrange { get; set; }
    }
}
