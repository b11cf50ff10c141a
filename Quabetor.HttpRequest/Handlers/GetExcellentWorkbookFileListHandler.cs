/*
 * Requests a range of excellent workbook files filtered by year, grade, class and search text.
 * startNum and endNum are converted with int.ToString(), so a range of 10 to 19 is sent as "10"
 * and "19".
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetExcellentWorkbookFileListHandler:HttpRequestHandler
    {
        public GetExcellentWorkbookFileListHandler( string yearId, string gradeId,string classId, string searchContent,int startNum,int endNum)
        {
            Route = "/api/Workbook/GetExcellentWorkbookFileList";
            AddParameter("yearId", yearId);
            AddParameter("gradeId", gradeId);
            AddParameter("classId", classId);
            AddParameter("searchContent", searchContent);
            AddParameter("startNum", startNum.ToString());
            AddParameter("endNum", endNum.ToString());
        }
    }
}
