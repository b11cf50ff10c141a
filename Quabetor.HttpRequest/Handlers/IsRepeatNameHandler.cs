/*
 * Targets the Student IsRepeatName route, passing studentId and the proposed newName as named
 * parameters, unchanged.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class IsRepeatNameHandler : HttpRequestHandler
    {
        public IsRepeatNameHandler(string studentId,string newName)
        {
            Route = "/api/Student/IsRepeatName";
            AddParameter("studentId", studentId);
            AddParameter("newName", newName);
        }
    }
}
