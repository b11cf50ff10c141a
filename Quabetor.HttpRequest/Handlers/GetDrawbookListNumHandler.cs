/*
 * Targets the GetDrawbookListNum route with the same school, grade and search filters as
 * GetDrawbookListHandler but without the startNum and endNum range.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetDrawbookListNumHandler : HttpRequestHandler
    {
        public GetDrawbookListNumHandler(string schoolId,string gradeId,string searchContent)
        {
            Route = "/api/Drawbook/GetDrawbookListNum";
            AddParameter("schoolId", schoolId);
            AddParameter("gradeId", gradeId);
            AddParameter("searchContent", searchContent);
        }
    }
}
