/*
 * Targets the activity-plan-type filter list for one school; isContainAll is sent as
 * bool.ToString() text, that is "True" or "False".
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetActivityPlanTypeListForFilterHandler:HttpRequestHandler
    {
        public GetActivityPlanTypeListForFilterHandler(string schoolId, bool isContainAll)
        {
            Route = "/api/Filter/GetActivityPlanTypeListForFilter";
            AddParameter("schoolId", schoolId);
            AddParameter("isContainAll", isContainAll.ToString());
        }
    }
}
