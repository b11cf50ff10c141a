/*
 * Targets the Courseware GetCoursewareSubject route; isContainAll is its only parameter, sent as
 * bool.ToString() text.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetCoursewareSubjectHandler:HttpRequestHandler
    {
        public GetCoursewareSubjectHandler(bool isContainAll)
        {
            Route = "/api/Courseware/GetCoursewareSubject";
            AddParameter("isContainAll", isContainAll.ToString());
        }
    }
}
