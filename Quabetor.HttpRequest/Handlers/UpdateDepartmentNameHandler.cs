/*
 * Sets the inherited Route to the Teacher UpdateDepartmentName path and adds no parameters.
 */
using Quabetor.HttpRequest;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class UpdateDepartmentNameHandler : HttpRequestHandler
    {
        public UpdateDepartmentNameHandler()
        {
            Route = "/api/Teacher/UpdateDepartmentName";
        }
    }
}
