/*
 * Targets the work-time filter list for one school; isContainAll is sent as bool.ToString() text,
 * "True" or "False".
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetWorkTimeListForFilterHandler:HttpRequestHandler
    {
        public GetWorkTimeListForFilterHandler(string schoolId, bool isContainAll)
        {
            Route = "/api/Filter/GetWorkTimeListForFilter";
            AddParameter("schoolId", schoolId);
            AddParameter("isContainAll", isContainAll.ToString());
        }
    }
}
