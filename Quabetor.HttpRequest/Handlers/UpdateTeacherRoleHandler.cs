/*
 * Sets the inherited Route to the Teacher UpdateTeacherRole path and adds no parameters.
 */
using Quabetor.HttpRequest;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class UpdateTeacherRoleHandler : HttpRequestHandler
    {
        public UpdateTeacherRoleHandler()
        {
            Route = "/api/Teacher/UpdateTeacherRole";
        }
    }
}
