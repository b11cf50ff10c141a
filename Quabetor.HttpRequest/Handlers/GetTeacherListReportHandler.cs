/*
 * Sets the inherited Route to the Class GetTeacherListReport path; no parameters are added.
 */
using Quabetor.HttpRequest;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetTeacherListReportHandler:HttpRequestHandler
    {
        public GetTeacherListReportHandler()
        {
            Route = "/api/Class/GetTeacherListReport";
        }
    }
}
