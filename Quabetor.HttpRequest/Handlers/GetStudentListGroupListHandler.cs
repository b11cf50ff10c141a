/*
 * Sets the inherited Route to the Class GetStudentListGroupList path; no parameters are added.
 */
using Quabetor.HttpRequest;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetStudentListGroupListHandler:HttpRequestHandler
    {
        public GetStudentListGroupListHandler()
        {
            Route = "/api/Class/GetStudentListGroupList";
        }
    }
}
