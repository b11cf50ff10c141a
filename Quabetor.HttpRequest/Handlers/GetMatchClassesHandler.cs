/*
 * Targets the SchoolYear GetMatchClasses route, passing the old and new school-year ids as
 * oldYearId and newYearId, unchanged.
 */
using Quabetor.HttpRequest;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetMatchClassesHandler : HttpRequestHandler
    {
        public GetMatchClassesHandler(string oldYearId, string newYearId)
        {
            Route = "/api/SchoolYear/GetMatchClasses";
            AddParameter("oldYearId", oldYearId);
            AddParameter("newYearId", newYearId);
        }
    }
}
