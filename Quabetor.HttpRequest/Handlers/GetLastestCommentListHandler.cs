/*
 * Targets the same GetCommentList route as GetCommentListHandler and adds count, sent as
 * int.ToString() text, after objectId and userId.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetLastestCommentListHandler : HttpRequestHandler
    {
        public GetLastestCommentListHandler(string objectId, string userId,int count)
        {
            Route = "/api/Comment/GetCommentList";
            AddParameter("objectId", objectId);
            AddParameter("userId", userId);
            AddParameter("count", count.ToString());
        }
    }
}
