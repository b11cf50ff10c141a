/*
 * Sets the inherited Route to the Student ReRelation path; no parameters are added.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class ReRelationHandler : HttpRequestHandler
    {
        public ReRelationHandler()
        {
            Route = "/api/Student/ReRelation";
        }
    }
}
