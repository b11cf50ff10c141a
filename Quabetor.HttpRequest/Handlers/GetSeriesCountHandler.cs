/*
 * Targets the Courseware GetSeriesCount route, sending schoolId as its only parameter, unchanged.
 */
using Quabetor.HttpRequest;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetSeriesCountHandler:HttpRequestHandler
    {
        public GetSeriesCountHandler(string schoolId)
        {
            Route = "/api/Courseware/GetSeriesCount";
            AddParameter("schoolId", schoolId);
        }
    }
}
