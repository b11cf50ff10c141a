/*
 * Targets the Teacher GetTeacherInfoForUpdate route, sending teacherId as its only parameter,
 * unchanged.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetTeacherInfoForUpdateHandler:HttpRequestHandler
    {
        public GetTeacherInfoForUpdateHandler(string teacherId)
        {
            Route = "/api/Teacher/GetTeacherInfoForUpdate";
            AddParameter("teacherId", teacherId);
        }
    }
}
