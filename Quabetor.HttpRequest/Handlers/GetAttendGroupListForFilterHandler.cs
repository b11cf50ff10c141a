/*
 * Targets the attend-group filter list, scoped by school and teacher ids passed as given;
 * isContainAll goes out as bool.ToString() text, "True" or "False".
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetAttendGroupListForFilterHandler : HttpRequestHandler
    {
        public GetAttendGroupListForFilterHandler(string schoolId,string teacherId, bool isContainAll)
        {
            Route = "/api/Filter/GetAttendGroupListForFilter";
            AddParameter("schoolId", schoolId);
            AddParameter("teacherId", teacherId);
            AddParameter("isContainAll", isContainAll.ToString());
        }
    }
}
