/*
 * Targets the Student GetStudentInfo route, sending studentId as its single parameter.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetStudentInfoHandler:HttpRequestHandler
    {
        public GetStudentInfoHandler(string studentId)
        {
            Route = "/api/Student/GetStudentInfo";
            AddParameter("studentId", studentId);
        }
    }
}
