/*
 * Sets the inherited Route to the Class UpdateGradeName path; no parameters are added.
 */
using Quabetor.HttpRequest;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class UpdateGradeNameHandler : HttpRequestHandler
    {
        public UpdateGradeNameHandler()
        {
            Route = "/api/Class/UpdateGradeName";
        }
    }
}
