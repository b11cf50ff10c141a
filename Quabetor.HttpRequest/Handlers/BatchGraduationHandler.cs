/*
 * Handler whose constructor sets only the inherited Route, to the Student BatchGraduation path,
 * adding no parameters.
 */
using Quabetor.HttpRequest;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class BatchGraduationHandler:HttpRequestHandler
    {
        public BatchGraduationHandler()
        {
            Route = "/api/Student/BatchGraduation";
        }
    }
}
