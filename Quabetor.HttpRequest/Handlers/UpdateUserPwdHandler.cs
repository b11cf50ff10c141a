/*
 * Sets the inherited Route to the Student UpdateUserPwd path; no parameters are added.
 */
using Quabetor.HttpRequest;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class UpdateUserPwdHandler : HttpRequestHandler
    {
        public UpdateUserPwdHandler()
        {
            Route = "/api/Student/UpdateUserPwd";
        }
    }
}
