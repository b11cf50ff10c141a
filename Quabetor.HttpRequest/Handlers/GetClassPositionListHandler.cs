/*
 * Sets the inherited Route to the Teacher GetClassPositionList path; no parameters are added.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetClassPositionListHandler:HttpRequestHandler
    {
        public GetClassPositionListHandler()
        {
            Route = "/api/Teacher/GetClassPositionList";
        }
    }
}
