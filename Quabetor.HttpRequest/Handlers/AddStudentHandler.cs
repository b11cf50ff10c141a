/*
 * Sets the inherited Route to the Student AddStudent path and adds no parameters.
 */
using Quabetor.HttpRequest;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class AddStudentHandler : HttpRequestHandler
    {
        public AddStudentHandler()
        {
            Route = "/api/Student/AddStudent";
        }
    }
}
