/*
 * Sets the inherited Route to the DelCourseTable path; the constructor adds no parameters.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class DelCourseTableHandler : HttpRequestHandler
    {
        public DelCourseTableHandler()
        {
            Route = "api/CourseTable/DelCourseTable";
        }
    }
}
