/*
 * Builds one section per class, headed by the item's three title lines. Each day becomes a row
 * with the class size, the number present and the attendance rate.
 */
using Quabetor.HttpRequest.Models.StudentAttend;
using System.Collections.Generic;

namespace IxroVo.ShareLibrary.Report
{
    /// <summary>
    /// 班级出勤详情，每个班级一节
    /// </summary>
    public class ClassEverydayAttendReport : ReportBase
    {
        public ClassEverydayAttendReport(List<ClassEverydayDetailModel> list)
            : base("班级出勤统计")
        {
            foreach (var item in list)
            {
                // Dates are printed as yyyy-MM-dd with no time, and the rate as a percent with two
                // decimals.
                AddSection(Heading(item.Title, item.SubTitle, item.ThirdTitle), new[] { "日期", "班级人数", "出勤人数", "出勤率" }, item.ClassEverydayAttendList,
                    p => new object[] { p.FullDate.ToString("yyyy-MM-dd"), p.StudentCount, p.AttendCount, p.AttendRate.ToString("P2") });
            }
        }
    }
}
