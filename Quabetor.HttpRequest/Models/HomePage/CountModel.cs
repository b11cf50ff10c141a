/*
 * Holds five integer totals shown together: children, teachers, photos, videos and workbooks. Each
 * is zero when it is not set.
 */
namespace Quabetor.HttpRequest.Models.HomePage
{
    public class CountModel
    {
        public int ChildCount
        {
            get;
            set;
        }


        public int TeacherCount
        {
            get;
            set;
        }



        public int PhotoCount
        {
            get;
            set;
        }


        public int VideoCount
        {
            get;
            set;
        }


        public int WorkbookCount
        {
            get;
            set;
        }
    }
}
