/*
 * Requests a range of school courseware for selection, filtered by school, search text, series,
 * grade and subject. startNum and endNum go out as int.ToString() text, and
 * GetSchoolCoursewareNumForSelectHandler sends the same five filters without them.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetSchoolCoursewareForSelectHandler : HttpRequestHandler
    {
        public GetSchoolCoursewareForSelectHandler( string schoolId,  string searchContent, string seriesId, string gradeId, string subjectId, int startNum, int endNum)
        {
            Route = "/api/Courseware/GetSchoolCoursewareForSelect";
            AddParameter("schoolId", schoolId);
            AddParameter("searchContent", searchContent);
            AddParameter("seriesId", seriesId);
            AddParameter("gradeId", gradeId);
            AddParameter("subjectId", subjectId);
            AddParameter("startNum", startNum.ToString());
            AddParameter("endNum", endNum.ToString());
        }
    }
}
