/*
 * Targets the Teacher GetTeacherInfo route, sending teacherId as its single parameter.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetTeacherInfoHandler:HttpRequestHandler
    {
        public GetTeacherInfoHandler(string teacherId)
        {
            Route = "/api/Teacher/GetTeacherInfo";
            AddParameter("teacherId", teacherId);
        }
    }
}
