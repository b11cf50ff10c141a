// 学校 Web API 的替身（stand-in）：/api/Holiday 假日与调休上班日。
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace SchoolApi.Routes
{
    public class HolidayRoutes : IRoutes
    {
        /// <summary>
        /// AddHolidaysModel 的字段；ObjectType 0 全部 1 仅教师 2 仅学生
        /// </summary>
        class Holiday
        {
            public string GroupId, SchoolId, HolidaysName, Note;
            public DateTime StartDate, EndDate;
            public bool IsWork;
            public int ObjectType;
        }

        static readonly ConditionalWeakTable<Store, HolidayRoutes> all = new ConditionalWeakTable<Store, HolidayRoutes>();
        readonly List<Holiday> holidays = new List<Holiday>();

        /// <summary>
        /// 这一天对象（1 教师 2 学生）是否放假：假日放假，调休上班日上班，其余日子周末放假
        /// </summary>
        public static bool IsOffDay(Store db, DateTime day, int objectType)
        {
            HolidayRoutes routes;
            var h = all.TryGetValue(db, out routes) ? routes.holidays.LastOrDefault(x => (x.ObjectType == 0 || x.ObjectType == objectType) && x.StartDate <= day && x.EndDate >= day) : null;
            return h == null ? day.DayOfWeek == DayOfWeek.Saturday || day.DayOfWeek == DayOfWeek.Sunday : !h.IsWork;
        }

        public void Register(ApiServer api)
        {
            all.Add(api.Store, this);
            api.Add("/api/Holiday/GetHolidayYearList", GetHolidayYearList);
            api.Add("/api/Holiday/GetHolidaysList", GetHolidaysList);
            api.Add("/api/Holiday/AddHolidays", AddHolidays);
            api.Add("/api/Holiday/DelHolidays", r => ApiReply.Ok(holidays.RemoveAll(h => h.GroupId == JsonConvert.DeserializeObject<string>(r.Body)) > 0));
        }

        /// <summary>
        /// 今年在前，其后为已有假日所在的其他年份；DicModel 的 Id 为年份
        /// </summary>
        ApiReply GetHolidayYearList(ApiRequest r)
        {
            var years = new[] { DateTime.Now.Year }.Concat(holidays.Select(h => h.StartDate.Year).OrderBy(y => y)).Distinct();
            return ApiReply.Ok(years.Select(y => new { Id = y.ToString(), DicName = y + "年" }).ToList());
        }

        /// <summary>
        /// 与所选年（month 不空时为该月）有交集的假日，按开始日期排
        /// </summary>
        ApiReply GetHolidaysList(ApiRequest r)
        {
            int year = r.Int("year"), month = r.Int("month");
            DateTime start = new DateTime(year, month == 0 ? 1 : month, 1);
            DateTime end = month == 0 ? start.AddYears(1) : start.AddMonths(1);
            return ApiReply.Ok(holidays.Where(h => h.SchoolId == r["schoolId"] && h.StartDate < end && h.EndDate >= start).OrderBy(h => h.StartDate)
                .Select(h => new { h.GroupId, h.HolidaysName, h.StartDate, h.EndDate, h.IsWork, h.ObjectType, h.Note }).ToList());
        }

        /// <summary>
        /// 结束日期早于开始日期的不加，答复 false
        /// </summary>
        ApiReply AddHolidays(ApiRequest r)
        {
            var h = JsonConvert.DeserializeObject<Holiday>(r.Body);
            if (string.IsNullOrWhiteSpace(h.HolidaysName) || h.EndDate.Date < h.StartDate.Date) return ApiReply.Ok(false);
            h.StartDate = h.StartDate.Date;
            h.EndDate = h.EndDate.Date;
            holidays.Add(h);
            return ApiReply.Ok(true);
        }
    }
}
