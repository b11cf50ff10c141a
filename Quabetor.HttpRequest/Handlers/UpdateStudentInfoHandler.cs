/*
 * Handler whose constructor sets only the inherited Route, to the Student UpdateStudentInfo path.
 */
using Quabetor.HttpRequest;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class UpdateStudentInfoHandler:HttpRequestHandler
    {
        public UpdateStudentInfoHandler()
        {
            Route = "/api/Student/UpdateStudentInfo";
        }
    }
}
