using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;

namespace Quabetor.Modules.TeachManage.Models
{
    /// <summary>
    /// 活动统计模型
    /// </summary>
    public class ActivityStatisticsModel
    {
        /// <summary>
        /// 年级Id
        /// </summary>
        public string GradeId { get; set; }

        /// <summary>
        /// 年级名称
        /// </summary>
        public string GradeName { get; set; }

        /// <summary>
        /// 领域和活动个数统计
        /// </summary>
        public Dictionary<string, int> FieldStatistics { get; set; }
    }

    /// <summary>
    /// 活动月统计模型
    /// </summary>
    public class ComplatedStatisticsModel
    {
        /// <summary>
        /// 年级Id
        /// </summary>
        public string GradeId { get; set; }

        /// <summary>
        /// 年级名称
        /// </summary>
        public string GradeName { get; set; }

        /// <summary>
        /// 月统计列表
        /// </summary>
        public List<MonthStatisticsModel> MonthList { get; set; }
    }

    /// <summary>
    /// 月统计模型
    /// </summary>
    public class MonthStatisticsModel
    {
        /// <summary>
        /// 月份
        /// </summary>
        public DateTime Month { get; set; }

        /// <summary>
        ///领域年级名
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// 领域颜色
        /// </summary>
        public string FieldColor { get; set; }

        /// <summary>
        /// 记录百分比
        /// </summary>
        public int ComplatedPercent { get; set; }
    }

    /// <summary>
    /// 年级年统计模型
    /// </summary>
    public class GradeYearStatisticsModel
    {
        /// <summary>
        /// 年级Id
        /// </summary>
        public string GradeId { get; set; }

        /// <summary>
        /// 年级名称
        /// </summary>
        public string GradeName { get; set; }

        /// <summary>
        /// 年级层级
        /// </summary>
        public int GradeLevel { get; set; }

        /// <summary>
        /// 年统计列表
        /// </summary>
        public List<YearStatisticsModel> YearList { get; set; } 
    }

    /// <summary>
    /// 年统计模型
    /// </summary>
    public class YearStatisticsModel
    {
        /// <summary>
        /// 年份
        /// </summary>
        public string YearName { get; set; }

        /// <summary>
        /// 领域年级名
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// 领域颜色
        /// </summary>
        public string FieldColor { get; set; }

        /// <summary>
        /// 活动个数
        /// </summary>
        public int ActivityCount { get; set; }
    }
}
