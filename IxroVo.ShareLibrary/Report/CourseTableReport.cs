/*
 * A single unheaded section with one row per period and one column per weekday from Monday to
 * Friday. The title is used as the report name.
 */
using IxroVo.ShareLibrary.Models;
using System.Collections.Generic;

namespace IxroVo.ShareLibrary.Report
{
    /// <summary>
    /// 课程表
    /// </summary>
    public class CourseTableReport : ReportBase
    {
        public CourseTableReport(List<PrintCourseTableModel> list, string title)
            : base(title)
        {
            AddSection(string.Empty, new[] { "时间", "星期一", "星期二", "星期三", "星期四", "星期五" }, list,
                p => new object[] { p.Period, p.Monday, p.Tuesday, p.Wednesday, p.Thursday, p.Friday });
        }
    }
}
