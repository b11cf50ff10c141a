/*
 * Targets the GetExcellentWorkbookFileNum route with the year, grade, class and search filters of
 * GetExcellentWorkbookFileListHandler, minus its startNum and endNum range parameters.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetExcellentWorkbookFileNumHandler:HttpRequestHandler
    {
        public GetExcellentWorkbookFileNumHandler( string yearId, string gradeId, string classId, string searchContent)
        {
            Route = "/api/Workbook/GetExcellentWorkbookFileNum";
            AddParameter("yearId", yearId);
            AddParameter("gradeId", gradeId);
            AddParameter("classId", classId);
            AddParameter("searchContent", searchContent);
        }
    }
}
