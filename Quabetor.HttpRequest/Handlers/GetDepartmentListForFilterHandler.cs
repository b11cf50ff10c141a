/*
 * Targets the department filter list for one school; isContainAll goes out as bool.ToString()
 * text, "True" or "False".
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetDepartmentListForFilterHandler:HttpRequestHandler
    {
        public GetDepartmentListForFilterHandler(string schoolId,bool isContainAll)
        {
            Route = "/api/Filter/GetDepartmentListForFilter";
            AddParameter("schoolId", schoolId);
            AddParameter("isContainAll", isContainAll.ToString());
        }
    }
}
