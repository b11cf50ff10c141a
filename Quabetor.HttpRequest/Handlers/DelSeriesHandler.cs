/*
 * Handler whose constructor only sets the inherited Route to the Courseware DelSeries path.
 */
using Quabetor.HttpRequest;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class DelSeriesHandler:HttpRequestHandler
    {
        public DelSeriesHandler()
        {
            Route = "/api/Courseware/DelSeries";
        }
    }
}
