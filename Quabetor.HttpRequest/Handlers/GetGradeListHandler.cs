/*
 * Targets the Class GetGradeList route, sending yearId as its single parameter.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetGradeListHandler:HttpRequestHandler
    {
        public GetGradeListHandler(string yearId)
        {
            Route = "/api/Class/GetGradeList";
            AddParameter("yearId",yearId);
        }
    }
}
