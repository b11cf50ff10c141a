/*
 * Sets the inherited Route to the Courseware UpdateCourseware path and adds no parameters.
 */
using Quabetor.HttpRequest;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class UpdateCoursewareHandler : HttpRequestHandler
    {
        public UpdateCoursewareHandler()
        {
            Route = "/api/Courseware/UpdateCourseware";
        }
    }
}
