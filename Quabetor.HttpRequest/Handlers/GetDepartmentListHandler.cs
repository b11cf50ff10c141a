/*
 * Targets the Teacher GetDepartmentList route, sending schoolId as the single named parameter.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetDepartmentListHandler : HttpRequestHandler
    {
        public GetDepartmentListHandler(string schoolId)
        {
            Route = "/api/Teacher/GetDepartmentList";
            AddParameter("schoolId", schoolId);
        }
    }
}
