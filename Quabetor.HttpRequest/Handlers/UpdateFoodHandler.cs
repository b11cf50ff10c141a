/*
 * Handler whose constructor only sets the inherited Route to the CookBook UpdateFood path.
 */
using Quabetor.HttpRequest;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class UpdateFoodHandler:HttpRequestHandler
    {
        public UpdateFoodHandler()
        {
            Route = "/api/CookBook/UpdateFood";
        }
    }
}
