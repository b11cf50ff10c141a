/*
 * Targets the Comment GetCommentNum route, sending objectId as its only parameter, unchanged.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetCommentNumHandler : HttpRequestHandler
    {
        public GetCommentNumHandler(string objectId)
        {
            Route = "/api/Comment/GetCommentNum";
            AddParameter("objectId", objectId);
        }
    }
}
