/*
 * Targets the Courseware GetSchoolSeries route, passing schoolId and sourceId as named parameters,
 * unchanged.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetSchoolSeriesHandler : HttpRequestHandler
    {
        public GetSchoolSeriesHandler(string schoolId,string sourceId)
        {
            Route = "/api/Courseware/GetSchoolSeries";
            AddParameter("schoolId", schoolId);
            AddParameter("sourceId", sourceId);
        }
    }
}
