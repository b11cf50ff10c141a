/*
 * Handler whose constructor only sets the inherited Route to the SchoolYear DelSchoolYear path,
 * nothing more.
 */
using Quabetor.HttpRequest;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class DelSchoolYearHandler:HttpRequestHandler
    {
        public DelSchoolYearHandler()
        {
            Route = "/api/SchoolYear/DelSchoolYear";
        }
    }
}
