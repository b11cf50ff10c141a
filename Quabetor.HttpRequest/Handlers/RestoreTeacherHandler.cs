/*
 * Sets the inherited Route to the Teacher RestoreTeacher path; no parameters are added.
 */
using Quabetor.HttpRequest;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class RestoreTeacherHandler : HttpRequestHandler
    {
        public RestoreTeacherHandler()
        {
            Route = "/api/Teacher/RestoreTeacher";
        }
    }
}
