/*
 * Sets the inherited Route to the comment-adding path; the constructor adds no parameters.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class AddCommentHandler:HttpRequestHandler
    {
        public AddCommentHandler()
        {
            Route = "/api/Comment/AddComment";
        }
    }
}
