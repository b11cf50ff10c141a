/*
 * Sets the inherited Route to the Class DelClass path; adds no parameters.
 */
using Quabetor.HttpRequest;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class DelClassHandler : HttpRequestHandler
    {
        public DelClassHandler()
        {
            Route = "/api/Class/DelClass";
        }
    }
}
