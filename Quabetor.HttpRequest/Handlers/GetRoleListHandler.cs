/*
 * Targets the Teacher GetRoleList route for a school; isContainNull is sent as bool.ToString()
 * text, "True" or "False".
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetRoleListHandler : HttpRequestHandler
    {
        public GetRoleListHandler(string schoolId, bool isContainNull)
        {
            Route = "/api/Teacher/GetRoleList";
            AddParameter("schoolId", schoolId);
            AddParameter("isContainNull", isContainNull.ToString());
        }
    }
}
