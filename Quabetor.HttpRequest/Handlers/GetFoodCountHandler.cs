/*
 * Targets the CookBook GetFoodCount route with schoolId and searchContent, the filters
 * GetFoodListHandler sends without its range.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetFoodCountHandler:HttpRequestHandler
    {
        public GetFoodCountHandler(string schoolId,string searchContent)
        {
            Route = "/api/CookBook/GetFoodCount";
            AddParameter("schoolId", schoolId);
            AddParameter("searchContent", searchContent);
        }
    }
}
