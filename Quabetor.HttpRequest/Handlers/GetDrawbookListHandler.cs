/*
 * Requests a range of drawbooks filtered by school, grade and search text; startNum and endNum are
 * sent as int.ToString() text, so 0 and 19 go out as "0" and "19".
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetDrawbookListHandler:HttpRequestHandler
    {
        public GetDrawbookListHandler(string schoolId, string gradeId, string searchContent,int startNum,int endNum)
        {
            Route = "/api/Drawbook/GetDrawbookList";
            AddParameter("schoolId", schoolId);
            AddParameter("gradeId", gradeId);
            AddParameter("searchContent", searchContent);
            AddParameter("startNum", startNum.ToString());
            AddParameter("endNum", endNum.ToString());
        }
    }
}
