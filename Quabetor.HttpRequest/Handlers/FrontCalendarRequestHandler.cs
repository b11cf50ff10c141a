/*
 * Three teaching-plan statistics handlers, each of which fixes its route and adds its arguments as
 * strings. The year handler sends only a year id, and the all-activities handler sends only a
 * school id. The teacher-use handler sends a grade level, a search text and a date range.
 */
using Quabetor.HttpRequest;
using Quabetor.HttpRequest.Handlers;
using System;

namespace Quabetor.HttpRequest.Handlers
{
    /// <summary>
    /// 获取指定学校的当前年份的活动统计清单
    /// </summary>
    public class GetActivityStatisticsByYearHandler : HttpRequestHandler
    {
        public GetActivityStatisticsByYearHandler(string yearId)
        {
            Route = "/api/TeachPlan/GetActivityStatisticsByYear";
            AddParameter("yearId", yearId);
        }
    }

    /// <summary>
    /// 获取指定学校在当前学授年内的所有活动使用次数统计
    /// </summary>
    public class GetAllActivityStatisticsHandler : HttpRequestHandler
    {
        public GetAllActivityStatisticsHandler(string schoolId)
        {
            Route = "/api/TeachPlan/GetAllActivityStatistics";
            AddParameter("schoolId", schoolId);
        }
    }

    /// <summary>
    /// 获取指定学校年级和老师教学计划统计列表
    /// </summary>
    public class GetTeacherUseStatisticsListHandler : HttpRequestHandler
    {
        public GetTeacherUseStatisticsListHandler(string yearId, int gradeLevel, string searchContent, 
            DateTime startDate, DateTime endDate)
        {
            Route = "/api/TeachPlan/GetTeacherUseStatisticsList";
            AddParameter("yearId", yearId);
            AddParameter("gradeLevel", gradeLevel.ToString());
            // searchContent is forwarded as given, with no trimming or check in this constructor.
            AddParameter("searchContent", searchContent);
            // The yyyy-MM-dd custom format keeps only the calendar day and writes literal hyphens
            // between its parts.
            AddParameter("startDate", startDate.ToString("yyyy-MM-dd"));
            AddParameter("endDate", endDate.ToString("yyyy-MM-dd"));
        }
    }
}
