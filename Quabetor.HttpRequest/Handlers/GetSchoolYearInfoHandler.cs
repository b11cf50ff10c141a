/*
 * Targets the SchoolYear GetSchoolYearInfo route, sending yearId as its single parameter.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetSchoolYearInfoHandler:HttpRequestHandler
    {
        public GetSchoolYearInfoHandler(string yearId)
        {
            Route = "/api/SchoolYear/GetSchoolYearInfo";
            AddParameter("yearId", yearId);
        }
    }
}
