/*
 * Sets the inherited Route to the Student UpdatePhone path; no parameters are added.
 */
using Quabetor.HttpRequest;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class UpdatePhoneHandler : HttpRequestHandler
    {
        public UpdatePhoneHandler()
        {
            Route = "/api/Student/UpdatePhone";
        }
    }
}
