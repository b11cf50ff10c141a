/*
 * Carries the fields sent to add a class: its identifier, display name, the grade it belongs to
 * and an integer sort position.
 */
namespace Quabetor.HttpRequest.Models.ClassInfo
{
    public class AddClassModel
    {
        public string ClassId
        {
            get;
            set;
        }


        public string ClassName
        {
            get;
            set;
        }


        public string GradeId
        {
            get;
            set;
        }


        public int OrderNum
        {
            get;
            set;
        }
    }
}
