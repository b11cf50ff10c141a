/*
 * Sets the inherited Route to the Teacher AddTeacher path and adds no parameters.
 */
using Quabetor.HttpRequest;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class AddTeacherHandler : HttpRequestHandler
    {
        public AddTeacherHandler()
        {
            Route = "/api/Teacher/AddTeacher";
        }
    }
}
