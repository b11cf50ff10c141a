/*
 * Groups the student report rows of a single class under that class's name.
 */
using System.Collections.Generic;

namespace Quabetor.HttpRequest.Models.ClassInfo
{
    public class StudentListReportModel
    {
        public string ClassName
        {
            get;
            set;
        }

        public List<StudentReportModel> StudentList
        {
            get;
            set;
        }
    }
}
