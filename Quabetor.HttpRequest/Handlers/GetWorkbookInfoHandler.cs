/*
 * Targets the Workbook GetWorkbookInfo route, sending bookId as its single parameter.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetWorkbookInfoHandler:HttpRequestHandler
    {
        public GetWorkbookInfoHandler( string bookId)
        {
            Route = "/api/Workbook/GetWorkbookInfo";
            AddParameter("bookId", bookId);
        }
    }
}
