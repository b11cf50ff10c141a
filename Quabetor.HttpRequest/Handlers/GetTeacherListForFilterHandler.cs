/*
 * Targets the Filter GetTeacherListForFilter route with schoolId as its only parameter and no
 * isContainAll flag.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetTeacherListForFilterHandler:HttpRequestHandler
    {
        public GetTeacherListForFilterHandler(string schoolId)
        {
            Route = "/api/Filter/GetTeacherListForFilter";
            AddParameter("schoolId", schoolId);
        }
    }
}
