// 学校 Web API 的替身（stand-in）：/api/Comment 评论的添加、删除、计数与列表（一级评论带其回复）。
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace SchoolApi.Routes
{
    public class CommentRoutes : IRoutes
    {
        static readonly ConditionalWeakTable<Store, CommentRoutes> all = new ConditionalWeakTable<Store, CommentRoutes>();
        Store db;
        readonly List<Comment> comments = new List<Comment>();

        /// <summary>
        /// 对象的评论数（与 GetCommentNum 相同），供其他区域的列表显示
        /// </summary>
        public static int CountOf(Store db, string objectId)
        {
            CommentRoutes routes;
            return all.TryGetValue(db, out routes) ? routes.TopLevel(objectId).Count() : 0;
        }

        /// <summary>
        /// 该 Store 的评论（园内资讯的评论与其他评论同存）
        /// </summary>
        internal static CommentRoutes Of(Store db)
        {
            CommentRoutes routes;
            all.TryGetValue(db, out routes);
            return routes;
        }

        internal class Comment
        {
            public string CommentId, ObjectId, Content, SenderId, ParentId, ReplyId, ReplyUserName;
            public DateTime AddDate;
            public int Score;
        }

        public void Register(ApiServer api)
        {
            db = api.Store;
            all.Add(db, this);
            api.Add("/api/Comment/AddComment", AddComment);
            api.Add("/api/Comment/DelComment", DelComment);
            api.Add("/api/Comment/GetCommentNum", GetCommentNum);
            api.Add("/api/Comment/GetCommentListByPage", GetCommentListByPage);
            api.Add("/api/Comment/GetCommentList", GetCommentList);
        }

        /// <summary>
        /// AddCommentModel：ParentId 为空是一级评论，否则是该评论下的回复
        /// </summary>
        internal ApiReply AddComment(ApiRequest r)
        {
            var m = r.Json();
            string content = (string)m["Content"], objectId = (string)m["ObjectId"];
            if (string.IsNullOrWhiteSpace(content) || string.IsNullOrEmpty(objectId)) return ApiReply.Ok(false);
            comments.Add(new Comment
            {
                CommentId = (string)m["CommentId"] ?? Store.NewId(),
                ObjectId = objectId,
                Content = content,
                SenderId = (string)m["UserId"] ?? r.UserId,
                ParentId = (string)m["ParentId"] ?? string.Empty,
                ReplyId = (string)m["ReplyId"],
                ReplyUserName = (string)m["ReplyUserName"],
                Score = (int?)m["Score"] ?? 0,
                AddDate = DateTime.Now
            });
            return ApiReply.Ok(true);
        }

        /// <summary>
        /// PubDelModel：删除一级评论时连同其回复
        /// </summary>
        ApiReply DelComment(ApiRequest r)
        {
            return Delete((string)r.Json()["Id"]);
        }

        internal ApiReply Delete(string id)
        {
            return ApiReply.Ok(comments.RemoveAll(c => c.CommentId == id || c.ParentId == id) > 0);
        }

        ApiReply GetCommentNum(ApiRequest r)
        {
            return ApiReply.Ok(TopLevel(r["objectId"]).Count());
        }

        ApiReply GetCommentListByPage(ApiRequest r)
        {
            return ApiReply.Ok(TopLevel(r["objectId"]).Skip(r.Int("startIndex")).Take(r.Int("onePageNum")).Select(c => ToModel(c, r["userId"])).ToList());
        }

        ApiReply GetCommentList(ApiRequest r)
        {
            return ApiReply.Ok(TopLevel(r["objectId"]).Select(c => ToModel(c, r["userId"])).ToList());
        }

        /// <summary>
        /// 对象的一级评论，新的在前
        /// </summary>
        internal IEnumerable<Comment> TopLevel(string objectId)
        {
            return comments.Where(c => c.ObjectId == objectId && string.IsNullOrEmpty(c.ParentId)).OrderByDescending(c => c.AddDate);
        }

        /// <summary>
        /// CommentModel：IsManage 表示查看者可删除（本人发的）；回复按时间先后放在 ChildComment
        /// </summary>
        internal object ToModel(Comment c, string userId)
        {
            var sender = db.FindAccount(c.SenderId);
            return new
            {
                c.CommentId,
                SenderName = sender == null ? string.Empty : sender.TeacherName,
                SenderPhoto = sender == null ? string.Empty : db.Url(sender.HeadPhoto),
                c.Content,
                c.SenderId,
                c.AddDate,
                IsTeacher = sender == null ? 0 : 1,
                IsManage = c.SenderId == userId ? 1 : 0,
                c.ParentId,
                c.ReplyUserName,
                c.ReplyId,
                ChildComment = string.IsNullOrEmpty(c.ParentId) ? comments.Where(x => x.ParentId == c.CommentId).OrderBy(x => x.AddDate).Select(x => ToModel(x, userId)).ToList() : null,
                c.Score
            };
        }
    }
}
