/*
 * Targets the GetCommentList route for one object and user, with no paging parameters; both ids
 * are passed unchanged.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetCommentListHandler:HttpRequestHandler
    {
        public GetCommentListHandler(string objectId, string userId)
        {
            Route = "/api/Comment/GetCommentList";
            AddParameter("objectId", objectId);
            AddParameter("userId", userId);
        }
    }
}
