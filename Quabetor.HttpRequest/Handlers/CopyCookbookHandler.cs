/*
 * Sets the inherited Route to the CookBook CopyCookbook path; no parameters are added.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class CopyCookbookHandler : HttpRequestHandler
    {
        public CopyCookbookHandler()
        {
            Route = "/api/CookBook/CopyCookbook";
        }
    }
}
