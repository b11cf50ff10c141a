/*
 * Sets the inherited Route to the CookBook GetCookType path; no parameters are added.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetCookTypeHandler : HttpRequestHandler
    {
        public GetCookTypeHandler()
        {
            Route = "/api/CookBook/GetCookType";
        }
    }
}
