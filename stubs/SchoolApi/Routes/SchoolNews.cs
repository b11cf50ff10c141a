// 学校 Web API 的替身（stand-in）：/api/SchoolNews 园内资讯（网页）的评论：添加与回复、删除、计数与分页列表，存于 CommentRoutes。
using System.Linq;
using Newtonsoft.Json;

namespace SchoolApi.Routes
{
    public class SchoolNewsRoutes : IRoutes
    {
        public void Register(ApiServer api)
        {
            api.Add("/api/SchoolNews/AddNewsComment", r => CommentRoutes.Of(api.Store).AddComment(r));
            // 正文是评论 Id；删除一级评论时连同其回复
            api.Add("/api/SchoolNews/DelNewsComment", r => CommentRoutes.Of(api.Store).Delete(JsonConvert.DeserializeObject<string>(r.Body)));
            api.Add("/api/SchoolNews/GetNewsCommentNum", r => ApiReply.Ok(CommentRoutes.CountOf(api.Store, r["newsId"])));
            api.Add("/api/SchoolNews/GetNewsCommentList", r =>
            {
                var comments = CommentRoutes.Of(api.Store);
                return ApiReply.Ok(r.Page(comments.TopLevel(r["newsId"]))
                    .Select(c => comments.ToModel(c, r.UserId)).ToList());
            });
        }
    }
}
