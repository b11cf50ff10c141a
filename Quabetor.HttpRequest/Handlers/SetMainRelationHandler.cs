/*
 * Sets the inherited Route to the Student SetMainRelation path; adds no parameters.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class SetMainRelationHandler : HttpRequestHandler
    {
        public SetMainRelationHandler()
        {
            Route = "/api/Student/SetMainRelation";
        }
    }
}
