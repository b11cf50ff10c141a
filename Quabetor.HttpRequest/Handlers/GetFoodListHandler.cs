/*
 * Requests a range of foods for a school and search text; startNum and endNum are sent as
 * int.ToString() text, so 0 and 9 become "0" and "9".
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetFoodListHandler:HttpRequestHandler
    {
        public GetFoodListHandler(string schoolId, string searchContent,int startNum,int endNum)
        {
            Route = "/api/CookBook/GetFoodList";
            AddParameter("schoolId", schoolId);
            AddParameter("searchContent", searchContent);
            AddParameter("startNum", startNum.ToString());
            AddParameter("endNum", endNum.ToString());
        }
    }
}
