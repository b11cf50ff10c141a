/*
 * Describes one grade within a school year setup: its id, name, an integer level and the number of
 * classes it has.
 */
namespace Quabetor.HttpRequest.Models.SchoolYear
{
    public class GradeModel
    {
        public string GradeId
        {
            get;
            set;
        }


        public string GradeName
        {
            get;
            set;
        }


        /// <summary>
        /// 年级等级
        /// </summary>
        public int GradeLevel
        {
            get;
            set;
        }


        public int ClassNum
        {
            get;
            set;
        }
    }
}
