/*
 * Sets the inherited Route to the Teacher DelDepartment path; no parameters are added.
 */
using Quabetor.HttpRequest;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class DelDepartmentHandler : HttpRequestHandler
    {
        public DelDepartmentHandler()
        {
            Route = "/api/Teacher/DelDepartment";
        }
    }
}
