/*
 * Targets the archives-type filter list for one school; isContainAll is sent as bool.ToString()
 * text, that is "True" or "False".
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetArchivesTypeListForFilterHandler : HttpRequestHandler
    {
        public GetArchivesTypeListForFilterHandler(string schoolId, bool isContainAll)
        {
            Route = "/api/Filter/GetArchivesTypeListForFilter";
            AddParameter("schoolId", schoolId);
            AddParameter("isContainAll", isContainAll.ToString());
        }
    }
}
