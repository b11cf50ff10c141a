/*
 * Targets the Student GetStudentList route with year, class, search and status filters. Here
 * status is a string passed as given, unlike the int status of GetTeacherListHandler.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetStudentListHandler : HttpRequestHandler
    {
        public GetStudentListHandler(string yearId, string classId,string searchContent,string status)
        {
            Route = "/api/Student/GetStudentList";
            AddParameter("yearId", yearId);
            AddParameter("classId", classId);
            AddParameter("searchContent", searchContent);
            AddParameter("status", status);
        }
    }
}
