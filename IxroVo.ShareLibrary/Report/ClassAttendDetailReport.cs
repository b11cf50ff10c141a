/*
 * Builds one report section per class, headed by the item's three title lines. Each student is one
 * row, with the refund column shown only when isMoney is true.
 */
using Quabetor.HttpRequest.Models.StudentAttend;
using System.Collections.Generic;
using System.Linq;

namespace IxroVo.ShareLibrary.Report
{
    /// <summary>
    /// 班级所有学生考勤详情，每个班级一节；isMoney 时多一列退费金额
    /// </summary>
    public class ClassAttendDetailReport : ReportBase
    {
        public ClassAttendDetailReport(List<ClassEverybodyDetailModel> list, bool isMoney)
            : base("班级出勤详情")
        {
            string[] columns = { "学号", "姓名", "家长", "应到天数", "实到天数", "缺勤天数", "出勤率", "退费金额" };
            // Without isMoney the last column, the refund, is dropped, leaving 7.
            int count = isMoney ? columns.Length : columns.Length - 1;
            foreach (var item in list)
            {
                // The cell array is cut to the same count, so values stay aligned with the
                // headers. The rate is formatted as a percent with two decimals.
                AddSection(Heading(item.Title, item.SubTitle, item.ThirdTitle), columns.Take(count).ToArray(), item.ClassEverybodyAttendList,
                    p => new object[] { p.StudentNo, p.StudentName, p.MainParent, p.TotalDayCount, p.AttendDayCount, p.AbsenceDayCount, p.AttendRate.ToString("P2"), p.ReturnMoney }.Take(count).ToArray());
            }
        }
    }
}
