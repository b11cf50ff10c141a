/*
 * Sets the inherited Route to the Student Graduation path; no parameters are added.
 */
using Quabetor.HttpRequest;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GraduationHandler : HttpRequestHandler
    {
        public GraduationHandler()
        {
            Route = "/api/Student/Graduation";
        }
    }
}
