/*
 * One section headed by the model's SubTitle and named by its Title. Each teacher becomes a row
 * with expected and actual days, counts for each kind of exception, and the rate.
 */
using IxroVo.ShareLibrary.Models;

namespace IxroVo.ShareLibrary.Report
{
    /// <summary>
    /// 教师考勤统计
    /// </summary>
    public class TeacherAttendanceReport : ReportBase
    {
        public TeacherAttendanceReport(PrintTeacherAttendanceModel model)
            : base(model.Title)
        {
            // Only AttendRate is formatted, as a percent with two decimals; the counts are passed
            // as numbers.
            AddSection(model.SubTitle, new[] { "姓名", "班级", "考勤组", "应出勤天数", "实出勤天数", "迟到", "早退", "事假", "公假", "出差", "加班", "出勤率" }, model.AttendStatisticsList,
                p => new object[] { p.TeacherName, p.ClassName, p.AttendGroupName, p.AttendTotalDayNum, p.AttendDayNum, p.LaterNum, p.EarlyNum, p.PrivateLeaveNum, p.PublicLeaveNum, p.TravelNum, p.OvertimeNum, p.AttendRate.ToString("P2") });
        }
    }
}
