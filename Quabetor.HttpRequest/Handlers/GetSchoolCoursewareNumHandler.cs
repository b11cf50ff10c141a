/*
 * Targets the GetSchoolCoursewareNum route with six string filters: school, source, series, grade,
 * subject and search text. These match GetSchoolCoursewareHandler's filters, which add startNum
 * and endNum for a range.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetSchoolCoursewareNumHandler:HttpRequestHandler
    {
        public GetSchoolCoursewareNumHandler(string schoolId, string sourceId, string seriesId, string gradeId, string subjectId,string searchContent)
        {
            Route = "/api/Courseware/GetSchoolCoursewareNum";            
            AddParameter("schoolId", schoolId);
            AddParameter("sourceId", sourceId);
            AddParameter("seriesId", seriesId);
            AddParameter("gradeId", gradeId);
            AddParameter("subjectId", subjectId);
            AddParameter("searchContent", searchContent);
        }
    }
}
