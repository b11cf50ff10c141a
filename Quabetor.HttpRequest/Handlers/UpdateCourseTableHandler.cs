/*
 * Sets the inherited Route to the UpdateCourseTable path; the constructor adds no parameters.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class UpdateCourseTableHandler : HttpRequestHandler
    {
        public UpdateCourseTableHandler()
        {
            Route = "api/CourseTable/UpdateCourseTable";
        }
    }
}
