// 学校 Web API 的替身（stand-in）：/api/CourseTable 课程表（课程详情的“安排”把课程排进某班某天的上午或下午）。
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace SchoolApi.Routes
{
    /// <summary>
    /// 课程表的一节课；Nood 为 E_Nood 的值（0 上午，1 下午）
    /// </summary>
    public class CourseTableEntry
    {
        public string Id, CoursewareId, CourseName, TeacherId, ClassId, GradeId;
        public DateTime CourseDate;
        public int Nood;
    }

    public class CourseTableRoutes : IRoutes
    {
        static readonly ConditionalWeakTable<Store, List<CourseTableEntry>> entries = new ConditionalWeakTable<Store, List<CourseTableEntry>>();

        /// <summary>
        /// 课程表（课件库的使用数由它算出）
        /// </summary>
        public static List<CourseTableEntry> EntriesOf(Store db)
        {
            return entries.GetValue(db, s => new List<CourseTableEntry>());
        }

        Store db;

        public void Register(ApiServer api)
        {
            db = api.Store;
            api.Add("/api/CourseTable/AddCourseTable", AddCourseTable);
        }

        /// <summary>
        /// AddCourseTableModel：班级须存在，年级取班级的；同一班同一天同一时段只排一节课
        /// </summary>
        ApiReply AddCourseTable(ApiRequest r)
        {
            var m = r.Json();
            var schoolClass = BaseInfo.Of(db).ClassOf((string)m["ClassId"]);
            var e = new CourseTableEntry
            {
                Id = (string)m["CourseTableId"] ?? Store.NewId(),
                CoursewareId = (string)m["CoursewareId"],
                CourseName = (string)m["CourseName"],
                TeacherId = (string)m["TeacherId"],
                CourseDate = ((DateTime)m["CourseDate"]).Date,
                Nood = (int)m["Nood"]
            };
            var list = EntriesOf(db);
            if (schoolClass == null || list.Any(x => x.ClassId == schoolClass.Id && x.CourseDate == e.CourseDate && x.Nood == e.Nood)) return ApiReply.Ok(false);
            e.ClassId = schoolClass.Id;
            e.GradeId = schoolClass.GradeId;
            list.Add(e);
            return ApiReply.Ok(true);
        }
    }
}
