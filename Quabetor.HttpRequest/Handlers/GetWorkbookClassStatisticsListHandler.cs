/*
 * Targets the GetWorkbookClassStatisticsList route for a year, grade and date span. startDate and
 * endDate are formatted by DateTime.ToString(), so their text follows the current culture's date
 * and time format.
 */
using System;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetWorkbookClassStatisticsListHandler:HttpRequestHandler
    {
        public GetWorkbookClassStatisticsListHandler(string yearId,string gradeId,DateTime startDate,DateTime endDate)
        {
            Route = "/api/Workbook/GetWorkbookClassStatisticsList";
            AddParameter("yearId", yearId);
            AddParameter("gradeId", gradeId);
            AddParameter("startDate", startDate.ToString());
            AddParameter("endDate", endDate.ToString());
        }
    }
}
