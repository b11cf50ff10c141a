/*
 * Targets the Courseware GetSchoolSeriesList route for one school; isContainAll is sent as
 * bool.ToString() text, "True" or "False".
 */
namespace Quabetor.HttpRequest.Handlers
{
    using Newtonsoft.Json.Linq;
    using RestSharp;

    public class GetSchoolSeriesListHandler : HttpRequestHandler
    {
        public GetSchoolSeriesListHandler(string schoolId, bool isContainAll)
        {
            this.Route = "/api/Courseware/GetSchoolSeriesList";
            this.AddParameter("schoolId", schoolId);
            this.AddParameter("isContainAll", isContainAll.ToString());
        }
    }
}
