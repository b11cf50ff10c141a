/*
 * Targets the GetSchoolSeriesCoursewareNum route with the school, series, grade, subject and
 * search filters of GetSchoolSeriesCoursewareHanlder, leaving out its startNum and endNum range.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetSchoolSeriesCoursewareNumHandler : HttpRequestHandler
    {
        public GetSchoolSeriesCoursewareNumHandler(string schoolId,string seriesId,string gradeId,string subjectId,string searchContent)
        {
            Route = "/api/Courseware/GetSchoolSeriesCoursewareNum";
            AddParameter("schoolId", schoolId);
            AddParameter("seriesId", seriesId);
            AddParameter("gradeId", gradeId);
            AddParameter("subjectId", subjectId);
            AddParameter("searchContent", searchContent);
        }
    }
}
