/*
 * Carries the fields for adding a grade: identifiers for the grade and its school year, a display
 * name and an integer level.
 */
namespace Quabetor.HttpRequest.Models.ClassInfo
{
    public class AddGradeModel
    {
        public string GradeId
        {
            get;
            set;
        }


        public string YearId
        {
            get;
            set;
        }


        public string GradeName
        {
            get;
            set;
        }


        public int GradeLevel
        {
            get;
            set;
        }
    }
}
