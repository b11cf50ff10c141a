/*
 * Requests a range of series courseware for a school, filtered by series, grade, subject and
 * search text. Unlike the other courseware list handlers, it adds startNum and endNum before
 * searchContent, and sends both as int.ToString() text.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetSchoolSeriesCoursewareHanlder:HttpRequestHandler
    {
        public GetSchoolSeriesCoursewareHanlder( string schoolId,string seriesId, string gradeId, string subjectId,int startNum,int endNum,string searchContent)
        {
            Route = "/api/Courseware/GetSchoolSeriesCourseware";
            AddParameter("schoolId", schoolId);
            AddParameter("seriesId", seriesId);
            AddParameter("gradeId", gradeId);
            AddParameter("subjectId", subjectId);
            AddParameter("startNum", startNum.ToString());
            AddParameter("endNum", endNum.ToString());
            AddParameter("searchContent", searchContent);
        }        
    }
}
