/*
 * Sets the inherited Route to the Class DelGrade path; adds no parameters.
 */
using Quabetor.HttpRequest;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class DelGradeHandler : HttpRequestHandler
    {
        public DelGradeHandler()
        {
            Route = "/api/Class/DelGrade";
        }
    }
}
