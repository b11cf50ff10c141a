// 学校 Web API 的替身（stand-in）：/api/SchoolNews 园内资讯（网页）的评论：添加与回复、删除、计数与分页列表。
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SchoolApi.Routes
{
    public class SchoolNewsRoutes : IRoutes
    {
        Store db;
        // AddCommentModel 原样保存（按添加先后），另加 AddDate；ParentId 为空是一级评论，否则是其下的回复
        readonly List<JObject> comments = new List<JObject>();

        public void Register(ApiServer api)
        {
            db = api.Store;
            api.Add("/api/SchoolNews/AddNewsComment", AddNewsComment);
            // 正文是评论 Id；删除一级评论时连同其回复
            api.Add("/api/SchoolNews/DelNewsComment", r =>
            {
                string id = JsonConvert.DeserializeObject<string>(r.Body);
                return ApiReply.Ok(comments.RemoveAll(c => (string)c["CommentId"] == id || (string)c["ParentId"] == id) > 0);
            });
            api.Add("/api/SchoolNews/GetNewsCommentNum", r => ApiReply.Ok(TopLevel(r["newsId"]).Count()));
            // startNum、endNum 为从 1 起的闭区间
            api.Add("/api/SchoolNews/GetNewsCommentList", r => ApiReply.Ok(TopLevel(r["newsId"]).Skip(r.Int("startNum") - 1).Take(r.Int("endNum") - r.Int("startNum") + 1)
                .Select(c => ToModel(c, r.UserId)).ToList()));
        }

        ApiReply AddNewsComment(ApiRequest r)
        {
            var m = r.Json();
            if (string.IsNullOrWhiteSpace((string)m["Content"]) || string.IsNullOrEmpty((string)m["ObjectId"])) return ApiReply.Ok(false);
            m["AddDate"] = DateTime.Now;
            comments.Add(m);
            return ApiReply.Ok(true);
        }

        /// <summary>
        /// 资讯的一级评论，新的在前
        /// </summary>
        IEnumerable<JObject> TopLevel(string newsId)
        {
            return comments.AsEnumerable().Reverse().Where(c => (string)c["ObjectId"] == newsId && string.IsNullOrEmpty((string)c["ParentId"]));
        }

        /// <summary>
        /// CommentModel：IsManage 表示查看者可删除（本人发的）；回复按时间先后放在 ChildComment
        /// </summary>
        JObject ToModel(JObject c, string userId)
        {
            var m = (JObject)c.DeepClone();
            var sender = db.FindAccount((string)c["UserId"]);
            m["SenderId"] = c["UserId"];
            m["SenderName"] = sender == null ? string.Empty : sender.TeacherName;
            m["SenderPhoto"] = sender == null ? string.Empty : db.Url(sender.HeadPhoto);
            m["IsTeacher"] = sender == null ? 0 : 1;
            m["IsManage"] = (string)c["UserId"] == userId ? 1 : 0;
            m["ChildComment"] = string.IsNullOrEmpty((string)c["ParentId"])
                ? new JArray(comments.Where(x => (string)x["ParentId"] == (string)c["CommentId"]).Select(x => ToModel(x, userId)))
                : null;
            return m;
        }
    }
}
