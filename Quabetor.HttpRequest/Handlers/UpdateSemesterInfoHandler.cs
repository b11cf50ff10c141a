/*
 * Sets the inherited Route to the SchoolYear UpdateSemesterInfo path and adds no parameters.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class UpdateSemesterInfoHandler:HttpRequestHandler
    {
        public UpdateSemesterInfoHandler()
        {
            Route = "/api/SchoolYear/UpdateSemesterInfo";
        }
    }
}
