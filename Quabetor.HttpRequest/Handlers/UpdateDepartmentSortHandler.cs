/*
 * Sets the inherited Route to the Teacher UpdateDepartmentSort path and adds no parameters.
 */
using Quabetor.HttpRequest;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class UpdateDepartmentSortHandler : HttpRequestHandler
    {
        public UpdateDepartmentSortHandler()
        {
            Route = "/api/Teacher/UpdateDepartmentSort";
        }
    }
}
