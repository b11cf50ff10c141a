/*
 * Handler whose constructor sets only the inherited Route, to the Courseware DelCourseware path,
 * with no parameters.
 */
using Quabetor.HttpRequest;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class DelCoursewareHandler : HttpRequestHandler
    {
        public DelCoursewareHandler()
        {
            Route = "/api/Courseware/DelCourseware";
        }
    }
}
