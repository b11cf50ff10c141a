/*
 * Sets the inherited Route to the Class AddGrade path; no parameters are added.
 */
using Quabetor.HttpRequest;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class AddGradeHandler:HttpRequestHandler
    {
        public AddGradeHandler()
        {
            Route = "/api/Class/AddGrade";
        }
    }
}
