/*
 * Requests a range of school courseware filtered by school, source, series, grade, subject and
 * search text. startNum and endNum are sent as int.ToString() text, such as "0" and "19", and
 * GetSchoolCoursewareNumHandler carries the same six filters without the range.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetSchoolCoursewareHandler:HttpRequestHandler
    {
        public GetSchoolCoursewareHandler( string schoolId,string sourceId, string seriesId, string gradeId, string subjectId,string searchContent,int startNum,int endNum)
        {
            Route = "/api/Courseware/GetSchoolCourseware";
            AddParameter("schoolId", schoolId);
            AddParameter("sourceId", sourceId);
            AddParameter("seriesId", seriesId);
            AddParameter("gradeId", gradeId);
            AddParameter("subjectId", subjectId);
            AddParameter("searchContent", searchContent);
            AddParameter("startNum", startNum.ToString());
            AddParameter("endNum", endNum.ToString());
        }
    }
}
