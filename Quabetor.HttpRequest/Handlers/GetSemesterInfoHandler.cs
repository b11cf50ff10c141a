/*
 * Targets the SchoolYear GetSemesterInfo route, sending yearId as its single parameter.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetSemesterInfoHandler:HttpRequestHandler
    {
        public GetSemesterInfoHandler(string yearId)
        {
            Route = "/api/SchoolYear/GetSemesterInfo";
            AddParameter("yearId", yearId);
        }
    }
}
