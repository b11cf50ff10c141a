/*
 * Sets the inherited Route to the AddCourseware path and adds no parameters of its own.
 */
using Quabetor.HttpRequest;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class AddCoursewareHandler : HttpRequestHandler
    {
        public AddCoursewareHandler()
        {
            Route = "/api/Courseware/AddCourseware";
        }
    }
}
