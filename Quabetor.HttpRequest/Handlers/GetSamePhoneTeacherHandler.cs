/*
 * Targets the Teacher GetSamePhoneTeacher route, passing teacherId and phone as named parameters
 * exactly as given.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetSamePhoneTeacherHandler : HttpRequestHandler
    {
        public GetSamePhoneTeacherHandler(string teacherId, string phone)
        {
            Route = "/api/Teacher/GetSamePhoneTeacher";
            AddParameter("teacherId", teacherId);
            AddParameter("phone", phone);
        }
    }
}
