/*
 * Targets the Teacher GetDepartmentListForSelect route with schoolId as its sole parameter, passed
 * as given.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetDepartmentListForSelectHandler : HttpRequestHandler
    {
        public GetDepartmentListForSelectHandler(string schoolId)
        {
            Route = "/api/Teacher/GetDepartmentListForSelect";
            AddParameter("schoolId", schoolId);
        }
    }
}
