/*
 * Sets the inherited Route to the Courseware RemoveCourseware path and adds no parameters.
 */
using Quabetor.HttpRequest;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class RemoveCoursewareHandler : HttpRequestHandler
    {
        public RemoveCoursewareHandler()
        {
            Route = "/api/Courseware/RemoveCourseware";
        }
    }
}
