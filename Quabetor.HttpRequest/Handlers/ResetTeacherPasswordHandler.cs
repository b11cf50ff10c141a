/*
 * Handler whose constructor only sets the inherited Route to the Teacher ResetTeacherPassword
 * path, nothing else.
 */
using Quabetor.HttpRequest;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class ResetTeacherPasswordHandler : HttpRequestHandler
    {
        public ResetTeacherPasswordHandler()
        {
            Route = "/api/Teacher/ResetTeacherPassword";
        }
    }
}
