/*
 * Sets the inherited Route to the Comment DelComment path and adds no parameters.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class DelCommentHandler : HttpRequestHandler
    {
        public DelCommentHandler()
        {
            Route = "/api/Comment/DelComment";
        }
    }
}
