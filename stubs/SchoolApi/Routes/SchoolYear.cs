// 学校 Web API 的替身（stand-in）：/api/SchoolYear 学年列表、修改与删除，以及学年筛选列表。
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace SchoolApi.Routes
{
    public class SchoolYearRoutes : IRoutes
    {
        BaseInfo data;

        public void Register(ApiServer api)
        {
            data = BaseInfo.Of(api.Store);
            api.Add("/api/SchoolYear/GetSchoolYearList", GetSchoolYearList);
            api.Add("/api/SchoolYear/UpdateSchoolYearInfo", UpdateSchoolYearInfo);
            api.Add("/api/SchoolYear/DelSchoolYear", DelSchoolYear);
            // DicModel 列表，新学年在前
            api.Add("/api/Filter/GetYearListForFilter", r => ApiReply.Ok(YearsNewestFirst().Select(y => new { Id = y.Id, DicName = y.Name }).ToList()));
        }

        IEnumerable<SchoolYear> YearsNewestFirst()
        {
            return data.Years.OrderByDescending(y => y.StartDate);
        }

        /// <summary>
        /// SchoolYearListModel：状态按今天算（结束前 30 天内为即将到期），班级数与在班幼儿数
        /// </summary>
        ApiReply GetSchoolYearList(ApiRequest r)
        {
            DateTime today = DateTime.Today;
            return ApiReply.Ok(YearsNewestFirst().Select(y =>
            {
                var classIds = data.ClassesOf(y.Id, null).Select(c => c.Id).ToList();
                return new
                {
                    YearId = y.Id,
                    YearName = y.Name,
                    StartDate = y.StartDate,
                    EndDate = y.EndDate,
                    SchoolYearStatus = today < y.StartDate ? 0 : today > y.EndDate ? 2 : (y.EndDate - today).TotalDays <= 30 ? 3 : 1,
                    ClassNum = classIds.Count,
                    StudentNum = data.StudentClasses.Count(x => x.EndDate == null && classIds.Contains(x.ClassId)),
                    SemesterList = y.Semesters.Select(s => new { SemesterId = s.Id, SemesterName = s.Name, StartDate = s.StartDate, EndDate = s.EndDate, YearId = y.Id }).ToList()
                };
            }).ToList());
        }

        /// <summary>
        /// SchoolYearInfoModel：学年名称、日期与各学期（按 SemesterId）的日期；当前学年同时改学校的当前学年
        /// </summary>
        ApiReply UpdateSchoolYearInfo(ApiRequest r)
        {
            var m = r.Json();
            var year = data.Years.FirstOrDefault(y => y.Id == (string)m["YearId"]);
            if (year == null) return ApiReply.Ok(false);
            year.Name = (string)m["YearName"];
            year.StartDate = (DateTime)m["StartDate"];
            year.EndDate = (DateTime)m["EndDate"];
            foreach (var s in m["SemesterList"] ?? new JArray())
            {
                var semester = year.Semesters.FirstOrDefault(x => x.Id == (string)s["SemesterId"]);
                if (semester == null) continue;
                semester.StartDate = (DateTime)s["StartDate"];
                semester.EndDate = (DateTime)s["EndDate"];
            }
            var school = data.Db.School;
            if (school.CurrentYearId == year.Id)
            {
                school.CurrentYearName = year.Name;
                school.CurrentYearStartDate = year.StartDate;
                school.CurrentYearEndDate = year.EndDate;
            }
            return ApiReply.Ok(true);
        }

        /// <summary>
        /// PubDelModel；已建班级的学年不能删除，删除时连同它的年级
        /// </summary>
        ApiReply DelSchoolYear(ApiRequest r)
        {
            string id = (string)r.Json()["Id"];
            if (data.ClassesOf(id, null).Count > 0 || data.Years.RemoveAll(y => y.Id == id) == 0) return ApiReply.Ok(false);
            data.Grades.RemoveAll(g => g.YearId == id);
            return ApiReply.Ok(true);
        }
    }
}
