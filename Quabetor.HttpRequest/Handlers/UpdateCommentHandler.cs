/*
 * Sets the inherited Route to the Comment UpdateComment path; no parameters are added.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class UpdateCommentHandler:HttpRequestHandler
    {
        public UpdateCommentHandler()
        {
            Route = "/api/Comment/UpdateComment";
        }
    }
}
