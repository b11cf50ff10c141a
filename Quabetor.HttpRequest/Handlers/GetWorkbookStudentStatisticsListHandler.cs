/*
 * Targets the GetWorkbookStudentStatisticsList route with year, grade, class and search filters,
 * all strings passed unchanged. Unlike the class statistics handler, it sends no date span.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetWorkbookStudentStatisticsListHandler:HttpRequestHandler
    {
        public GetWorkbookStudentStatisticsListHandler( string yearId, string gradeId,string classId, string searchContent)
        {
            Route = "/api/Workbook/GetWorkbookStudentStatisticsList";
            AddParameter("yearId", yearId);
            AddParameter("gradeId", gradeId);
            AddParameter("classId", classId);
            AddParameter("searchContent", searchContent);
        }
    }
}
