/*
 * Carries an edit to one courseware item: its scalar fields plus paired lists, ResList with
 * RemoveResList of FileModel and TeachCaseList with RemoveTeachCaseList of PubFileModel, so file
 * changes are sent as additions and removals.
 */
using System.Collections.Generic;

namespace Quabetor.HttpRequest.Models.Courseware
{
    public class UpdateCoursewareModel
    {
        public string CoursewareId { get; set; }
        public string CoursewareName { get; set; }
        public string GradeId { get; set; }
        public string SubjectId { get; set; }
        public string SeriesId { get; set; }
        public string TeacherId { get; set; }
        public string Summary { get; set; }
        public List<FileModel> RemoveResList { get; set; }
        public List<FileModel> ResList { get; set; }
        public List<PubFileModel> RemoveTeachCaseList { get; set; }
        public List<PubFileModel> TeachCaseList { get; set; }
        public string TeachPlanContent { get; set; }
        public string CoverImg { get; set; }
    }
}
