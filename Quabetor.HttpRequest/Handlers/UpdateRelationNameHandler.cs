/*
 * Sets the inherited Route to the Student UpdateRelationName path and adds no parameters.
 */
using Quabetor.HttpRequest;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class UpdateRelationNameHandler : HttpRequestHandler
    {
        public UpdateRelationNameHandler()
        {
            Route = "/api/Student/UpdateRelationName";
        }
    }
}
