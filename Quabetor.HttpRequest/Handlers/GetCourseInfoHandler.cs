/*
 * Targets the Courseware GetCourseInfo route, passing courseId, schoolId and teacherId as three
 * named string parameters, in that order.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetCourseInfoHandler:HttpRequestHandler
    {
        public GetCourseInfoHandler(string courseId,string schoolId,string teacherId)
        {
            Route = "/api/Courseware/GetCourseInfo";
            AddParameter("courseId", courseId);
            AddParameter("schoolId", schoolId);
            AddParameter("teacherId", teacherId);
        }
    }
}
