/*
 * Targets the GetWorkbookTotalNum route with the year, grade, class and search filters of
 * GetWorkbookListHandler, leaving out its startNum and endNum range.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetWorkbookTotalNumHandler:HttpRequestHandler
    {
        public GetWorkbookTotalNumHandler(string yearId, string gradeId,string classId,string searchContent)
        {
            Route = "/api/Workbook/GetWorkbookTotalNum";
            AddParameter("yearId", yearId);
            AddParameter("gradeId", gradeId);
            AddParameter("classId", classId);
            AddParameter("searchContent", searchContent);
        }
    }
}
