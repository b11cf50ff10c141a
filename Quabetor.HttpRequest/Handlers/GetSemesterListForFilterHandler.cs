/*
 * Targets the Filter GetSemesterListForFilter route, sending schoolId as its only parameter, with
 * no isContainAll flag.
 */
using Quabetor.HttpRequest;
using Quabetor.HttpRequest.Handlers;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetSemesterListForFilterHandler : HttpRequestHandler
    {
        public GetSemesterListForFilterHandler(string schoolId)
        {
            Route = "/api/Filter/GetSemesterListForFilter";
            AddParameter("schoolId", schoolId);
        }
    }
}
