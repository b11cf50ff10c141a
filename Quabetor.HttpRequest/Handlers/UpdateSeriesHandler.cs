/*
 * Handler whose constructor only sets the inherited Route to the Courseware UpdateSeries path.
 */
using Quabetor.HttpRequest;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class UpdateSeriesHandler:HttpRequestHandler
    {
        public UpdateSeriesHandler()
        {
            Route = "/api/Courseware/UpdateSeries";
        }
    }
}
