/*
 * Handler whose constructor only sets the inherited Route to the CookBook AddFood path.
 */
using Quabetor.HttpRequest;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class AddFoodHandler:HttpRequestHandler
    {
        public AddFoodHandler()
        {
            Route = "/api/CookBook/AddFood";
        }
    }
}
