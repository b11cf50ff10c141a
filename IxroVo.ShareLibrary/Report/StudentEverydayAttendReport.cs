/*
 * Builds one section per student, headed by the item's three title lines. Each day becomes a row
 * with the date, the attendance status as its enum name, and the card times.
 */
using Quabetor.HttpRequest.Models.StudentAttend;
using System.Collections.Generic;

namespace IxroVo.ShareLibrary.Report
{
    /// <summary>
    /// 学生每日考勤详情，每个学生一节
    /// </summary>
    public class StudentEverydayAttendReport : ReportBase
    {
        public StudentEverydayAttendReport(List<StudentEverydayDetailModel> list)
            : base("学生出勤统计")
        {
            foreach (var item in list)
            {
                // Status is printed by its enum name through ToString; SignTimes is passed as it
                // is.
                AddSection(Heading(item.Title, item.SubTitle, item.ThirdTitle), new[] { "日期", "出勤状态", "刷卡时间" }, item.StudentEverydayAttendList,
                    p => new object[] { p.FullDate.ToString("yyyy-MM-dd"), p.Status.ToString(), p.SignTimes });
            }
        }
    }
}
