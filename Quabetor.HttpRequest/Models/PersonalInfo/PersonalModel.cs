/*
 * Holds a teacher's profile as read for display: id, name, sex, head photo path, phone, department
 * id and name, and role name. Every field is a string and none notify, so a view shows the values
 * it first reads.
 */
namespace Quabetor.HttpRequest.Models.PersonalInfo
{
    public class PersonalModel
    {
        public string TeacherId
        {
            get;
            set;
        }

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


        public string HeadPhoto
        {
            get;
            set;
        }


        public string Phone
        {
            get;
            set;
        }


        public string DepartmentId
        {
            get;
            set;
        }


        public string DepartmentName
        {
            get;
            set;
        }


        public string RoleName
        {
            get;
            set;
        }
    }
}
