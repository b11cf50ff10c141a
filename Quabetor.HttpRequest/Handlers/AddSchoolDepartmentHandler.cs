/*
 * Sets the inherited Route to the Teacher AddSchoolDepartment path and adds no parameters here.
 */
using Quabetor.HttpRequest;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class AddSchoolDepartmentHandler : HttpRequestHandler
    {
        public AddSchoolDepartmentHandler()
        {
            Route = "/api/Teacher/AddSchoolDepartment";
        }
    }
}
