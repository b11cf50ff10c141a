/*
 * Plain data holder for a courseware's basic info: a course name, id and name pairs for grade,
 * subject and series, and a teacher id without a name.
 */
namespace Quabetor.Modules.CoursewareLib.Models
{
    /// <summary>
    /// 课件基本信息（CoursewareInfoWindow 填写后交给调用方）
    /// </summary>
    public class AddCourseBasicInfoModel
    {
        public string CourseName { get; set; }
        public string GradeId { get; set; }
        public string GradeName { get; set; }
        public string SubjectId { get; set; }
        public string SubjectName { get; set; }
        public string SeriesId { get; set; }
        public string SeriesName { get; set; }
        public string TeacherId { get; set; }
    }
}
