/*
 * Sets the inherited Route to the Drawbook GetDrawbookGrades path and adds no parameters.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetDrawbookGradesHandler: HttpRequestHandler
    {
        public GetDrawbookGradesHandler()
        {
            Route = "/api/Drawbook/GetDrawbookGrades";
        }
    }
}
