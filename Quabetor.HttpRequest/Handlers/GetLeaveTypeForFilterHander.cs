/*
 * Targets the leave-type filter list for one school; isContainAll is sent as bool.ToString() text,
 * "True" or "False".
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetLeaveTypeForFilterHander : HttpRequestHandler
    {
        public GetLeaveTypeForFilterHander(string schoolId, bool isContainAll)
        {
            this.Route = "/api/Filter/GetLeaveTypeForFilter";
            this.AddParameter("schoolId", schoolId);
            this.AddParameter("isContainAll", isContainAll.ToString());
        }
    }
}
