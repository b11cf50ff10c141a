// 学校 Web API 的替身（stand-in）：/api/StudentAttend 幼儿考勤统计，由接送卡的刷卡记录算出。
// 刷卡记录来自园门口的刷卡机（不是本程序），这里只保存在 SignsOf(store) 中。
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace SchoolApi.Routes
{
    /// <summary>
    /// 幼儿的一次刷卡
    /// </summary>
    public class StudentSign
    {
        public string StudentId, CardNo;
        public DateTime SignTime;
    }

    public class StudentAttendRoutes : IRoutes
    {
        static readonly ConditionalWeakTable<Store, List<StudentSign>> signs = new ConditionalWeakTable<Store, List<StudentSign>>();

        public static List<StudentSign> SignsOf(Store db)
        {
            return signs.GetValue(db, s => new List<StudentSign>());
        }

        BaseInfo data;

        public void Register(ApiServer api)
        {
            data = BaseInfo.Of(api.Store);
            api.Add("/api/StudentAttend/GetClassAttendStatistics", GetClassAttendStatistics);
            api.Add("/api/StudentAttend/GetClassAttendDetail", GetClassAttendDetail);
            api.Add("/api/StudentAttend/GetStudentAttendStatistics", GetStudentAttendStatistics);
            api.Add("/api/StudentAttend/GetStudentAttendDetail", GetStudentAttendDetail);
        }

        /// <summary>
        /// startDate~endDate 中到今天为止的上学日（学生不放假的日子）
        /// </summary>
        internal static List<DateTime> Days(Store db, ApiRequest r)
        {
            var list = new List<DateTime>();
            DateTime end = DateTime.Parse(r["endDate"]).Date;
            if (end > DateTime.Today) end = DateTime.Today;
            for (DateTime d = DateTime.Parse(r["startDate"]).Date; d <= end; d = d.AddDays(1))
            {
                if (!HolidayRoutes.IsOffDay(db, d, 2)) list.Add(d);
            }
            return list;
        }

        List<StudentSign> SignsOn(string studentId, DateTime day)
        {
            return SignsOf(data.Db).Where(s => s.StudentId == studentId && s.SignTime.Date == day).OrderBy(s => s.SignTime).ToList();
        }

        /// <summary>
        /// 现在在班的幼儿
        /// </summary>
        List<StudentClass> StudentsOf(string classId)
        {
            return data.StudentClasses.Where(x => x.ClassId == classId && x.EndDate == null).OrderBy(x => x.StudentNo).ToList();
        }

        static double Rate(int attended, int total)
        {
            return total == 0 ? 0 : (double)attended / total;
        }

        /// <summary>
        /// ClassAttendStatisticsModel：学年（年级为空时全部年级）各班；AttendCount 为平均每天出勤人数，AttendRate 为出勤人次 / 应到人次
        /// </summary>
        ApiReply GetClassAttendStatistics(ApiRequest r)
        {
            var days = Days(data.Db, r);
            return ApiReply.Ok(data.ClassesOf(r["yearId"], r["gradeId"]).Select(c =>
            {
                var ids = StudentsOf(c.Id).Select(x => x.StudentId).ToList();
                int attended = days.Sum(d => ids.Count(id => SignsOn(id, d).Count > 0));
                return new
                {
                    ClassId = c.Id,
                    ClassName = c.Name,
                    GradeName = data.GradeOf(c).Name,
                    StudentCount = ids.Count,
                    AttendCount = days.Count == 0 ? 0 : (int)Math.Round((double)attended / days.Count),
                    AttendRate = Rate(attended, ids.Count * days.Count)
                };
            }).ToList());
        }

        /// <summary>
        /// ClassAttendDetailModel：班级每天的出勤人数
        /// </summary>
        ApiReply GetClassAttendDetail(ApiRequest r)
        {
            var ids = StudentsOf(r["classId"]).Select(x => x.StudentId).ToList();
            return ApiReply.Ok(Days(data.Db, r).Select(d =>
            {
                int attended = ids.Count(id => SignsOn(id, d).Count > 0);
                return new { FullDate = d, AttendCount = attended, StudentCount = ids.Count, AttendRate = Rate(attended, ids.Count) };
            }).ToList());
        }

        /// <summary>
        /// StudentAttendStatisticsModel：班里每个幼儿的应到、出勤与缺勤天数
        /// </summary>
        ApiReply GetStudentAttendStatistics(ApiRequest r)
        {
            var days = Days(data.Db, r);
            var c = data.ClassOf(r["classId"]);
            return ApiReply.Ok(StudentsOf(r["classId"]).Select(x =>
            {
                var s = data.Students.First(t => t.Id == x.StudentId);
                var relation = data.MainRelationOf(s.Id);
                int attended = days.Count(d => SignsOn(s.Id, d).Count > 0);
                return new
                {
                    StudentId = s.Id,
                    StudentNo = x.StudentNo.ToString(),
                    StudentName = s.Name,
                    ClassName = c.Name,
                    MainParent = relation == null ? null : relation.RelationName + " " + data.ParentOf(relation).Phone,
                    TotalDayCount = days.Count,
                    AttendDayCount = attended,
                    AbsenceDayCount = days.Count - attended,
                    AttendRate = Rate(attended, days.Count)
                };
            }).ToList());
        }

        /// <summary>
        /// StudentAttendDetailModel：幼儿每天的状态（1 出勤，0 缺勤）与刷卡时间
        /// </summary>
        ApiReply GetStudentAttendDetail(ApiRequest r)
        {
            return ApiReply.Ok(Days(data.Db, r).Select(d =>
            {
                var list = SignsOn(r["studentId"], d);
                return new { FullDate = d, Status = list.Count > 0 ? 1 : 0, SignTimes = string.Join(" ", list.Select(s => s.SignTime.ToString("HH:mm"))) };
            }).ToList());
        }
    }
}
