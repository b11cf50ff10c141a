/*
 * Sets the inherited Route to the Student RelieveRelation path; adds no parameters.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class RelieveRelationHandler : HttpRequestHandler
    {
        public RelieveRelationHandler()
        {
            Route = "/api/Student/RelieveRelation";
        }
    }
}
