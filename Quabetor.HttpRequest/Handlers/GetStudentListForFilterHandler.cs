/*
 * Targets the Filter GetStudentListForFilter route, passing yearId and classId as named string
 * parameters, unchanged.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetStudentListForFilterHandler : HttpRequestHandler
    {
        public GetStudentListForFilterHandler(string yearId, string classId)
        {
            Route = "/api/Filter/GetStudentListForFilter";
            AddParameter("yearId", yearId);
            AddParameter("classId", classId);
        }
    }
}
