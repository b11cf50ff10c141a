/*
 * Handler whose constructor only sets the inherited Route to the Courseware AddSeries path.
 */
using Quabetor.HttpRequest;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class AddSeriesHandler:HttpRequestHandler
    {
        public AddSeriesHandler()
        {
            Route = "/api/Courseware/AddSeries";
        }
    }
}
