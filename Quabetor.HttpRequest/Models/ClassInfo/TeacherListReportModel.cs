/*
 * Holds one teacher row for a list report: name, sex, phone, department, class, position in that
 * class, school and a note. Every field is a string and nothing here checks or formats it.
 */
namespace Quabetor.HttpRequest.Models.ClassInfo
{
    public class TeacherListReportModel
    {
        public string TeacherName
        {
            get;
            set;
        }

        public string Sex
        {
            get;
            set;
        }

        public string Phone
        {
            get;
            set;
        }

        public string Department
        {
            get;
            set;
        }

        public string ClassName
        {
            get;
            set;
        }


        public string ClassPosition
        {
            get;
            set;
        }


        public string SchoolName
        {
            get;
            set;
        }


        public string Note
        {
            get;
            set;
        }
    }
}
