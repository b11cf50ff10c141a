/*
 * Sets the inherited Route to the Class GetTeacherAccountGroupList path and adds no parameters.
 */
using Quabetor.HttpRequest;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetTeacherAccountGroupListHandler : HttpRequestHandler
    {
        public GetTeacherAccountGroupListHandler()
        {
            Route = "/api/Class/GetTeacherAccountGroupList";
        }
    }
}
