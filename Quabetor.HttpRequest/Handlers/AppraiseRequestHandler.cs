/*
 * Two request handlers for the teaching appraisal API, and each constructor sets a fixed route and
 * adds its parameters as strings. The statistics list handler turns its grade level and date range
 * into text before adding them, while the existence check sends only a school id.
 */
using Quabetor.HttpRequest;
using Quabetor.HttpRequest.Handlers;
using System;

namespace Quabetor.HttpRequest.Handlers
{
    /// <summary>
    /// 获取指定范围的点评统计列表
    /// </summary>
    public class GetAppraiseStatisticsListHandler : HttpRequestHandler
    {
        public GetAppraiseStatisticsListHandler(string yearId, string schoolId, int gradeLevel,
            string classId, DateTime startDate, DateTime endDate)
        {
            Route = "/api/TeachAppraise/GetAppraiseStatisticsList";
            AddParameter("yearId", yearId);
            AddParameter("schoolId", schoolId);
            AddParameter("gradeLevel", gradeLevel.ToString());
            AddParameter("classId", classId);
            // The yyyy-MM-dd custom format drops the time of day, so a start or end value carrying
            // a late-evening time still sends just its calendar day.
            AddParameter("startDate", startDate.ToString("yyyy-MM-dd"));
            AddParameter("endDate", endDate.ToString("yyyy-MM-dd"));
        }
    }

    /// <summary>
    /// 获取指定学校在当前学授年内是否存在点评数据
    /// </summary>
    public class GetIsExistsAppraiseHandler : HttpRequestHandler
    {
        public GetIsExistsAppraiseHandler(string schoolId)
        {
            Route = "/api/TeachAppraise/GetIsExistsAppraise";
            AddParameter("schoolId", schoolId);
        }
    }
}
