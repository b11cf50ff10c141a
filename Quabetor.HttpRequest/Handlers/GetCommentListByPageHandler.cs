/*
 * Requests one page of comments for an object and user; startIndex and onePageNum are sent as
 * int.ToString() text, so 20 and 10 become "20" and "10".
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetCommentListByPageHandler : HttpRequestHandler
    {
        public GetCommentListByPageHandler(string objectId, string userId,int startIndex, int onePageNum)
        {
            Route = "/api/Comment/GetCommentListByPage";
            AddParameter("objectId", objectId);
            AddParameter("userId", userId);
            AddParameter("startIndex", startIndex.ToString());
            AddParameter("onePageNum", onePageNum.ToString());
        }
    }
}
