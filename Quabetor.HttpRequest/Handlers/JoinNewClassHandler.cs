/*
 * Sets the inherited Route to the Student JoinNewClass path; no parameters are added.
 */
using Quabetor.HttpRequest;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class JoinNewClassHandler : HttpRequestHandler
    {
        public JoinNewClassHandler()
        {
            Route = "/api/Student/JoinNewClass";
        }
    }
}
