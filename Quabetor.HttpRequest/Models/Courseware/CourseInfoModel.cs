/*
 * Holds the full detail of one courseware item: names, grade and subject, an AuthorModel, usage
 * counters, intro and teach plan, series data, and video and resource file lists. Many yes/no
 * facts are plain ints rather than bools, such as IsSeries, IsManage, IsPublish, IsOriginal,
 * IsCopy and HasCourseware, so callers compare them with 0 and 1.
 */
using System;
using System.Collections.Generic;

namespace Quabetor.HttpRequest.Models.Courseware
{
    public class CourseInfoModel
    {
        public string Id { get; set; }
        public string CoursewareName { get; set; }
        public string CoverImg { get; set; }
        public string GradeId { get; set; }
        public string GradeName { get; set; }
        public string SubjectId { get; set; }
        public string SubjectName { get; set; }
        public AuthorModel Author { get; set; }
        
        
        /// <summary>
        /// These four counters are plain ints; the type itself sets no bounds on them.
        /// </summary>
        public int GoodNum { get; set; }
        public int CommentNum { get; set; }
        public int UseNum { get; set; }
        public int CollectionNum { get; set; }
        public DateTime AddDate { get; set; }
        public string Intro { get; set; }
        /// <summary>
        /// Videos are PubFileModel items, while ResFileList below holds FileModel items, so the two
        /// lists are not interchangeable.
        /// </summary>
        public List<PubFileModel> VideoList { get; set; }
        public string TeachPlan { get; set; }
        /// <summary>
        /// IsSeries is an int flag; SeriesId and SeriesName are separate strings stored alongside
        /// it.
        /// </summary>
        public int IsSeries { get; set; }
        public string SeriesId { get; set; }
        public string SeriesName { get; set; }
        /// <summary>
        /// IsManage and IsPublish are int flags with no range check in this type.
        /// </summary>
        public int IsManage { get; set; }
        public int IsPublish { get; set; }
        /// <summary>
        /// 是否原创
        /// </summary>
        public int IsOriginal { get; set; }
        /// <summary>
        /// 原创课件Id
        /// </summary>
        public string OriginalId { get; set; }
        /// <summary>
        /// 使用权限
        /// </summary>
        public E_LimitType LimitType { get; set; }
        /// <summary>
        /// 是否复制课件
        /// </summary>
        public int IsCopy { get; set; }
        /// <summary>
        /// 是否有课件设计
        /// </summary>
        public int HasCourseware { get; set; }
        /// <summary>
        /// 课件资源列表
        /// </summary>
        public List<FileModel> ResFileList { get; set; }
        /// <summary>
        /// 资源类型， 1 = 校本， 2 = 共享
        /// </summary>
        public int SourceType { get; set; }
    }
}
