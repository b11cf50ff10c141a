/*
 * Targets the GetGradeCourseTable route for a grade and date span; startDate and endDate are
 * formatted with DateTime.ToString(), so their text depends on the current culture.
 */
using System;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetGradeCourseTableHandler : HttpRequestHandler
    {
        public GetGradeCourseTableHandler(string gradeId,DateTime startDate,DateTime endDate)
        {
            Route = "api/CourseTable/GetGradeCourseTable";
            AddParameter("gradeId", gradeId);
            AddParameter("startDate", startDate.ToString());
            AddParameter("endDate",endDate.ToString());
        }
    }
}
