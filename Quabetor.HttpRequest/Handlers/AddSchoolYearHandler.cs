/*
 * Sets the inherited Route to the AddSchoolYear path; no parameters are added.
 */
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class AddSchoolYearHandler:HttpRequestHandler
    {
        public AddSchoolYearHandler()
        {
            Route = "/api/SchoolYear/AddSchoolYear";
        }
    }
}
