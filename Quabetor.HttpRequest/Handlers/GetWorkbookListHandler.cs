/*
 * Requests a range of workbooks filtered by year, grade, class and search text; startNum and
 * endNum are sent as int.ToString() text. GetWorkbookTotalNumHandler carries the same four filters
 * without the range.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetWorkbookListHandler:HttpRequestHandler
    {
        public GetWorkbookListHandler( string yearId,string gradeId,string classId, string searchContent,int startNum,int endNum)
        {
            Route = "/api/Workbook/GetWorkbookList";
            AddParameter("yearId", yearId);
            AddParameter("gradeId", gradeId);
            AddParameter("classId", classId);
            AddParameter("searchContent", searchContent);
            AddParameter("startNum", startNum.ToString());
            AddParameter("endNum", endNum.ToString());
        }
    }
}
