/*
 * Carries the fields to add a courseware item: its id and name plus the ids of the grade, subject,
 * series, teacher and school it is filed under. All values are plain strings and nothing here
 * validates them.
 */
namespace Quabetor.HttpRequest.Models.Courseware
{
    public class AddCoursewareModel
    {
        public string CoursewareId
        {
            get;
            set;
        }

        public string CoursewareName
        {
            get;
            set;
        }

        public string GradeId
        {
            get;
            set;
        }

        public string SubjectId
        {
            get;
            set;
        }

        public string SeriesId
        {
            get;
            set;
        }

        public string TeacherId
        {
            get;
            set;
        }

        public string SchoolId
        {
            get;
            set;
        }
    }
}
