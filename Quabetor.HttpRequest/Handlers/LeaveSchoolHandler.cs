/*
 * Sets the inherited Route to the Student LeaveSchool path; no parameters are added.
 */
using Quabetor.HttpRequest;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class LeaveSchoolHandler : HttpRequestHandler
    {
        public LeaveSchoolHandler()
        {
            Route = "/api/Student/LeaveSchool";
        }
    }
}
