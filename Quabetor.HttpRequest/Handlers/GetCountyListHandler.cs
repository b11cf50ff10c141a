/*
 * Targets the Filter GetCountyList route, sending cityId as its single parameter, unchanged.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetCountyListHandler : HttpRequestHandler
    {
        public GetCountyListHandler(string cityId)
        {
            Route = "/api/Filter/GetCountyList";
            AddParameter("cityId", cityId);
        }
    }
}
