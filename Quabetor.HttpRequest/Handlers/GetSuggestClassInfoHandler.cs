/*
 * Targets the Class GetSuggestClassInfo route, sending gradeId as its single parameter.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetSuggestClassInfoHandler:HttpRequestHandler
    {
        public GetSuggestClassInfoHandler(string gradeId)
        {
            Route = "/api/Class/GetSuggestClassInfo";
            AddParameter("gradeId", gradeId);
        }
    }
}
