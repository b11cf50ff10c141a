/*
 * One section headed by subTitle, with one row per class showing its work count, its rates and its
 * count of excellent works.
 */
using Quabetor.HttpRequest.Models.Workbook;
using System.Collections.Generic;

namespace IxroVo.ShareLibrary.Report
{
    /// <summary>
    /// 工作簿班级计划统计
    /// </summary>
    public class WorkbookClassStatisticsReport : ReportBase
    {
        public WorkbookClassStatisticsReport(string title, string subTitle, List<WorkbookClassStatisticsModel> list)
            : base(title)
        {
            // The rates arrive as percent numbers, and "%" is appended as text without rescaling
            // or formatting.
            AddSection(subTitle, new[] { "年级", "班级", "作品数", "参与率", "点评率", "优秀作品数" }, list,
                p => new object[] { p.GradeName, p.ClassName, p.BookNum, p.AttendRate + "%", p.CommentRate + "%", p.ExcellentNum });
        }
    }
}
