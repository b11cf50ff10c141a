/*
 * Sets the inherited Route to the Teacher UpdateTeacherInfo path and adds no parameters.
 */
using Quabetor.HttpRequest;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class UpdateTeacherInfoHandler : HttpRequestHandler
    {
        public UpdateTeacherInfoHandler()
        {
            Route = "/api/Teacher/UpdateTeacherInfo";
        }
    }
}
