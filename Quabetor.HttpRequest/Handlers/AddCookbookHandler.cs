/*
 * Sets the inherited Route to the AddCookbook path, with no parameters added here.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class AddCookbookHandler:HttpRequestHandler
    {
        public AddCookbookHandler()
        {
            Route = "/api/CookBook/AddCookbook";
        }
    }
}
