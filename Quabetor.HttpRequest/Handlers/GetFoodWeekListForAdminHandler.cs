/*
 * Targets the GetFoodWeekListForAdmin route for a grade; chooseDate is sent via
 * DateTime.ToString(), whose text follows the current culture's date format.
 */
using System;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetFoodWeekListForAdminHandler:HttpRequestHandler
    {
        public GetFoodWeekListForAdminHandler(string gradeId,DateTime chooseDate)
        {
            Route = "/api/CookBook/GetFoodWeekListForAdmin";
            AddParameter("gradeId", gradeId);
            AddParameter("chooseDate", chooseDate.ToString());
        }
    }
}
