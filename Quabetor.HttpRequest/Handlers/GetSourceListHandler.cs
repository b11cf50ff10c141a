/*
 * Targets the Courseware GetSourceList route, sending schoolId as its single parameter.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetSourceListHandler:HttpRequestHandler
    {
        public GetSourceListHandler(string schoolId)
        {
            Route = "/api/Courseware/GetSourceList";
            AddParameter("schoolId", schoolId);
        }
    }
}
