/*
 * Sets the inherited Route to the SchoolYear UpdateSchoolYearInfo path and adds no parameters.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class UpdateSchoolYearInfoHandler:HttpRequestHandler
    {
        public UpdateSchoolYearInfoHandler()
        {
            Route = "/api/SchoolYear/UpdateSchoolYearInfo";
        }
    }
}
