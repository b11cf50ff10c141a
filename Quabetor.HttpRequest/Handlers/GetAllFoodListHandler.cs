/*
 * Targets the CookBook GetAllFoodList route, passing schoolId unchanged as the only parameter.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetAllFoodListHandler : HttpRequestHandler
    {
        public GetAllFoodListHandler(string schoolId)
        {
            Route = "/api/CookBook/GetAllFoodList";
            AddParameter("schoolId", schoolId);
        }
    }
}
