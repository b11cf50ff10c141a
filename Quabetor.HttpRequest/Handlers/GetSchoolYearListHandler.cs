/*
 * Targets the SchoolYear GetSchoolYearList route, sending schoolId as its only parameter,
 * unchanged.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetSchoolYearListHandler:HttpRequestHandler
    {
        public GetSchoolYearListHandler(string schoolId)
        {
            Route = "/api/SchoolYear/GetSchoolYearList";
            AddParameter("schoolId", schoolId);
        }
    }
}
