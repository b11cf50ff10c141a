/*
 * Sets the inherited Route to the Courseware CopyCourseware path; no parameters are added.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class CopyCoursewareHandler:HttpRequestHandler
    {
        public CopyCoursewareHandler()
        {
            Route = "/api/Courseware/CopyCourseware";
        }
    }
}
