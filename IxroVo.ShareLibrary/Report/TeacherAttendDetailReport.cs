/*
 * Builds one section per teacher, headed by the teacher name, attendance group and date range.
 * Each work date becomes a row with the shift, the status as its enum name, and the punch times.
 */
using Quabetor.HttpRequest.Models.TeacherAttend;
using System.Collections.Generic;

namespace IxroVo.ShareLibrary.Report
{
    /// <summary>
    /// 教师考勤详情，每个教师一节
    /// </summary>
    public class TeacherAttendDetailReport : ReportBase
    {
        public TeacherAttendDetailReport(List<TeacherAttendDetailModel> list)
            : base("教师考勤详情")
        {
            foreach (var item in list)
            {
                // WorkDate is printed as yyyy-MM-dd and AttendStatus by its enum name.
                AddSection(Heading(item.TeacherName, item.AttendGroupName, item.DateRange), new[] { "日期", "班次", "考勤状态", "打卡时间" }, item.EveryDayAttendList,
                    p => new object[] { p.WorkDate.ToString("yyyy-MM-dd"), p.WorkTimeName, p.AttendStatus.ToString(), p.SignTimes });
            }
        }
    }
}
