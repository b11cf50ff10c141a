/*
 * Targets the GetSchoolCoursewareNumForSelect route with the schoolId, searchContent, seriesId,
 * gradeId and subjectId filters of GetSchoolCoursewareForSelectHandler, leaving out its startNum
 * and endNum range.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetSchoolCoursewareNumForSelectHandler: HttpRequestHandler
    {
        public GetSchoolCoursewareNumForSelectHandler(string schoolId,  string searchContent, string seriesId, string gradeId, string subjectId)
        {
            Route = "/api/Courseware/GetSchoolCoursewareNumForSelect";
            AddParameter("schoolId", schoolId);
            AddParameter("searchContent", searchContent);
            AddParameter("seriesId", seriesId);
            AddParameter("gradeId", gradeId);
            AddParameter("subjectId", subjectId);
        }
    }
}
