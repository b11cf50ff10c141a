/*
 * Carries profile changes for one teacher, identified by Id: the new name, sex and department id.
 */
namespace Quabetor.HttpRequest.Models.PersonalInfo
{
    public class UpdatePersonalModel
    {
        public string Id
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


        public string DepartmentId
        {
            get;
            set;
        }
    }
}
