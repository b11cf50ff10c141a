/*
 * Handlers for school news comments: a comment count query and a paged comment list query, both
 * keyed by a news id. The add and delete handlers set only their route and add no parameters.
 */
using Quabetor.HttpRequest;
using Quabetor.HttpRequest.Handlers;

namespace Quabetor.HttpRequest.Handlers
{
    /// <summary>
    /// 获取新闻评论
    /// </summary>
    public class GetNewsCommentNumHandler : HttpRequestHandler
    {
        public GetNewsCommentNumHandler(string newsId)
        {
            Route = "/api/SchoolNews/GetNewsCommentNum";
            AddParameter("newsId", newsId);
        }
    }

    /// <summary>
    /// 获取新闻评论列表
    /// </summary>
    public class GetNewsCommentListHandler : HttpRequestHandler
    {
        /// <summary>
        /// The constructor adds newsId first and then the two bounds of the requested slice, as
        /// given, in decimal text. For example, startNum 0 and endNum 9 become "0" and "9".
        /// </summary>
        public GetNewsCommentListHandler(string newsId, int startNum, int endNum)
        {
            Route = "/api/SchoolNews/GetNewsCommentList";
            AddParameter("newsId", newsId);
            AddParameter("startNum", startNum.ToString());
            AddParameter("endNum", endNum.ToString());
        }
    }

    /// <summary>
    /// 删除评论
    /// </summary>
    public class DelNewsCommentHandler : HttpRequestHandler
    {
        public DelNewsCommentHandler()
        {
            Route = "/api/SchoolNews/DelNewsComment";
        }
    }

    /// <summary>
    /// 添加评论
    /// </summary>
    public class AddNewsCommentHandler : HttpRequestHandler
    {
        public AddNewsCommentHandler()
        {
            Route = "/api/SchoolNews/AddNewsComment";
        }
    }
}
