/*
 * Sets the inherited Route to the Student AddRelation path with no parameters added.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class AddRelationHandler:HttpRequestHandler
    {
        public AddRelationHandler()
        {
            Route = "/api/Student/AddRelation";
        }
    }
}
