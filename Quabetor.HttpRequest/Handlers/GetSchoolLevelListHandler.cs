/*
 * Sets the inherited Route to the Filter GetSchoolLevelList path; no parameters are added.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetSchoolLevelListHandler : HttpRequestHandler
    {
        public GetSchoolLevelListHandler()
        {
            Route = "/api/Filter/GetSchoolLevelList";
        }
    }
}
