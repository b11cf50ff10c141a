using System.Collections.Generic;

namespace IxroVo.ShareLibrary.Models.TeachManage
{
    /// <summary>
    /// 日常教育老师使用情况统计数据
    /// </summary>
    public class TeacherUseStatisticsModel
    {
        /// <summary>
        /// 老师ID
        /// </summary>
        public string TeacherId { get; set; }

        /// <summary>
        /// 老师姓名
        /// </summary>
        public string TeacherName { get; set; }

        /// <summary>
        /// 班级名称
        /// </summary>
        public string ClassName { get; set; }

        /// <summary>
        /// 活动计划数
        /// </summary>
        public int AcivityPlanCount { get; set; }

        /// <summary>
        /// 课堂数
        /// </summary>
        public int CoursewareCount { get; set; }

        /// <summary>
        /// 视频数
        /// </summary>
        public int RecordCount { get; set; }

        /// <summary>
        /// 评价数
        /// </summary>
        public int StudentAppraiseCount { get; set; }

        /// <summary>
        /// 文章各字段样式统计数据
        /// </summary>
        public List<TeacherArticleStatisticsModel> ArticleStatisticsList { get; set; }
    }

    /// <summary>
    /// 日常文章列表统计数据
    /// </summary>
    public class TeacherArticleStatisticsModel
    {
        /// <summary>
        /// 老师ID
        /// </summary>
        public string TeacherId { get; set; }

        /// <summary>
        /// 活动形式ID
        /// </summary>
        public string TypeId { get; set; }

        /// <summary>
        /// 活动形式名称
        /// </summary>
        public string TypeName { get; set; }


        /// <summary>
        /// 文章数
        /// </summary>
        public int ArticleCount { get; set; }

        /// <summary>
        /// 得分
        /// </summary>
        public double Score { get; set; }

    }
}
