/*
 * Holds a lighter summary of one courseware item than CourseInfoModel: ids and names of the item,
 * its grade, subject and series, a cover image, add date and adder name.
 */
using System;

namespace Quabetor.HttpRequest.Models.Courseware
{
    public class CoursewareListModel
    {
        public string Id { get; set; }
        public string CoursewareName { get; set; }
        public string GradeId { get; set; }
        public string GradeName { get; set; }
        public string SubjectId { get; set; }
        public string SubjectName { get; set; }
        public string SeriesId { get; set; }
        public string SeriesName { get; set; }
        public string CoverImg { get; set; }
        public DateTime AddDate { get; set; }
        /// <summary>
        /// The adder is a single name string here, unlike CourseInfoModel, which carries a full
        /// AuthorModel.
        /// </summary>
        public string AdderName { get; set; }
        /// <summary>
        /// 贡献者类型 : 0 == 系统管理员，1 = 普通老师，2 == 家长
        /// </summary>
        public int AuthorType { get; set; }
    }
}
