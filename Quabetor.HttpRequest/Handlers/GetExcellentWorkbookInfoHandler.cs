/*
 * Targets the Workbook GetExcellentWorkbookInfo route, sending bookId as its only parameter,
 * unchanged.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetExcellentWorkbookInfoHandler:HttpRequestHandler
    {
        public GetExcellentWorkbookInfoHandler(string bookId)
        {
            Route = "/api/Workbook/GetExcellentWorkbookInfo";
            AddParameter("bookId", bookId);
        }
    }
}
