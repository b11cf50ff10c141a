/*
 * Targets the Class GetClassList route, passing yearId and gradeId as named parameters exactly as
 * the caller supplies them.
 */
using Newtonsoft.Json;
using RestSharp;
using Quabetor.HttpRequest;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetClassListHandler : HttpRequestHandler
    {
        public GetClassListHandler(string yearId,string gradeId)
        {
            Route = "/api/Class/GetClassList";
            AddParameter("yearId", yearId);
            AddParameter("gradeId",gradeId);
        }
    }
}
