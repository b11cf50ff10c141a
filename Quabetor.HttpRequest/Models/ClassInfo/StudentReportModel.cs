/*
 * Holds one student row for a report, all as strings: number, name, sex, birthday, phone, relation
 * name and a note. Birthday is text, so no date format is enforced here.
 */
namespace Quabetor.HttpRequest.Models.ClassInfo
{
    public class StudentReportModel
    {
        public string StudentNo
        {
            get;
            set;
        }

        public string StudentName
        {
            get;
            set;
        }

        public string Sex
        {
            get;
            set;
        }

        public string Birthday
        {
            get;
            set;
        }

        public string Phone
        {
            get;
            set;
        }

        public string RelationName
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
