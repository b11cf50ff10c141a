/*
 * Sets the inherited Route to the Student BatchJoinNewClass path; the constructor adds no
 * parameters.
 */
using Quabetor.HttpRequest;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class BatchJoinNewClassHandler : HttpRequestHandler
    {
        public BatchJoinNewClassHandler()
        {
            Route = "/api/Student/BatchJoinNewClass";
        }
    }
}
