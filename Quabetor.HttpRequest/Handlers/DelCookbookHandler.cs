/*
 * Handler whose constructor only sets the inherited Route to the CookBook DelCookbook path.
 */
using Quabetor.HttpRequest;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class DelCookbookHandler : HttpRequestHandler
    {
        public DelCookbookHandler()
        {
            Route = "/api/CookBook/DelCookbook";
        }
    }
}
