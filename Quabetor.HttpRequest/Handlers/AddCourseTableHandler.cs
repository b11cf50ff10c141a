/*
 * Sets the inherited Route to the AddCourseTable path; the constructor adds no parameters.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class AddCourseTableHandler:HttpRequestHandler
    {
        public AddCourseTableHandler()
        {
            Route = "api/CourseTable/AddCourseTable";
        }
    }
}
