/*
 * Handler whose constructor only sets the inherited Route to the Courseware ResumeSeries path.
 */
using Quabetor.HttpRequest;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class ResumeSeriesHandler: HttpRequestHandler
    {
        public ResumeSeriesHandler()
        {
            Route = "/api/Courseware/ResumeSeries";
        }
    }
}
