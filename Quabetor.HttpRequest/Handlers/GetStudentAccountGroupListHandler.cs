/*
 * Sets the inherited Route to the Class GetStudentAccountGroupList path and adds no parameters.
 */
using Quabetor.HttpRequest;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetStudentAccountGroupListHandler:HttpRequestHandler
    {
        public GetStudentAccountGroupListHandler()
        {
            Route = "/api/Class/GetStudentAccountGroupList";
        }
    }
}
