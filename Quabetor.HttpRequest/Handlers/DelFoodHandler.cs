/*
 * Handler whose constructor only sets the inherited Route to the CookBook DelFood path.
 */
using Quabetor.HttpRequest;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class DelFoodHandler:HttpRequestHandler
    {
        public DelFoodHandler()
        {
            Route = "/api/CookBook/DelFood";
        }
    }
}
