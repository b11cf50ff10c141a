/*
 * Targets the Courseware GetCoursewareGrade route; isContainAll is its only parameter, sent as
 * bool.ToString() text.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetCoursewareGradeHandler : HttpRequestHandler
    {
        public GetCoursewareGradeHandler(bool isContainAll)
        {
            Route = "/api/Courseware/GetCoursewareGrade";
            AddParameter("isContainAll", isContainAll.ToString());
        }
    }
}
