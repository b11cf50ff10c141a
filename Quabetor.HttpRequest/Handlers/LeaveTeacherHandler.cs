/*
 * Handler whose constructor only sets the inherited Route to the Teacher LeaveTeacher path.
 */
using Quabetor.HttpRequest;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class LeaveTeacherHandler : HttpRequestHandler
    {
        public LeaveTeacherHandler()
        {
            Route = "/api/Teacher/LeaveTeacher";
        }
    }
}
