/*
 * Targets the Teacher GetTeacherList route with year, class, status and search filters; status is
 * an int converted by ToString(), so 1 is sent as "1".
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetTeacherListHandler : HttpRequestHandler
    {
        public GetTeacherListHandler(string yearId, string classId, int status, string searchContent)
        {
            Route = "/api/Teacher/GetTeacherList";
            AddParameter("yearId", yearId);
            AddParameter("classId", classId);
            AddParameter("status", status.ToString());
            AddParameter("searchContent", searchContent);
        }
    }
}
