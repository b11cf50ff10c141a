/*
 * A single-section report: the caller's title becomes the report name, and subTitle heads a table
 * with one row per class giving its attendance figures.
 */
using Quabetor.HttpRequest.Models.StudentAttend;
using System.Collections.Generic;

namespace IxroVo.ShareLibrary.Report
{
    /// <summary>
    /// 学生出勤率按年级统计（title 为各年级及全园出勤率，subTitle 为日期范围）
    /// </summary>
    public class ClassAttendStatisticsReport : ReportBase
    {
        public ClassAttendStatisticsReport(List<ClassAttendStatisticsModel> list, string subTitle, string title)
            : base(title)
        {
            // AttendRate is formatted as a percent with two decimals; the other values are passed
            // as they are.
            AddSection(subTitle, new[] { "年级", "班级", "班级人数", "平均出勤人数", "出勤率" }, list,
                p => new object[] { p.GradeName, p.ClassName, p.StudentCount, p.AttendCount, p.AttendRate.ToString("P2") });
        }
    }
}
