/*
 * Sets the inherited Route to the Class UpdateClassName path; no parameters are added.
 */
using Quabetor.HttpRequest;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class UpdateClassNameHandler : HttpRequestHandler
    {
        public UpdateClassNameHandler()
        {
            Route = "/api/Class/UpdateClassName";
        }
    }
}
