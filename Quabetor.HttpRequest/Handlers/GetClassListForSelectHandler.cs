/*
 * Targets the Teacher GetClassListForSelect route with schoolId as its single parameter, passed
 * unchanged.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetClassListForSelectHandler:HttpRequestHandler
    {
        public GetClassListForSelectHandler(string schoolId)
        {
            Route = "/api/Teacher/GetClassListForSelect";
            AddParameter("schoolId", schoolId);
        }
    }
}
