// 学校 Web API 的替身（stand-in）：/api/Notice 通知公告的添加、修改、删除、计数与分页列表。
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace SchoolApi.Routes
{
    public class NoticeRoutes : IRoutes
    {
        Store db;
        // AddNoticeModel 原样保存，另加 AddDate；按发布先后
        readonly List<JObject> notices = new List<JObject>();

        public void Register(ApiServer api)
        {
            db = api.Store;
            api.Add("/api/Notice/GetNoticeNum", r => ApiReply.Ok(NoticesOf(r).Count()));
            api.Add("/api/Notice/GetNoticeList", r => ApiReply.Ok(r.Page(NoticesOf(r))
                .Select(ToListModel).ToList()));
            api.Add("/api/Notice/AddNotice", AddNotice);
            api.Add("/api/Notice/GetNoticeForUpdate", GetNoticeForUpdate);
            api.Add("/api/Notice/UpdateNotice", UpdateNotice);
            // PubDelModel
            api.Add("/api/Notice/DelNotice", r =>
            {
                string id = (string)r.Json()["Id"];
                return ApiReply.Ok(notices.RemoveAll(n => (string)n["NoticeId"] == id) > 0);
            });
        }

        /// <summary>
        /// 学校的通知（标题或内容含搜索字符），新的在前
        /// </summary>
        IEnumerable<JObject> NoticesOf(ApiRequest r)
        {
            string key = r["searchContent"] ?? string.Empty;
            return notices.AsEnumerable().Reverse().Where(n => (string)n["SchoolId"] == r["schoolId"] && (((string)n["Title"]).Contains(key) || ((string)n["Content"]).Contains(key)));
        }

        JObject Find(string noticeId)
        {
            return notices.FirstOrDefault(n => (string)n["NoticeId"] == noticeId);
        }

        static bool IsValid(JObject m)
        {
            return !string.IsNullOrWhiteSpace((string)m["NoticeId"]) && !string.IsNullOrWhiteSpace((string)m["Title"]) && !string.IsNullOrWhiteSpace((string)m["Content"]);
        }

        ApiReply AddNotice(ApiRequest r)
        {
            var m = r.Json();
            if (!IsValid(m) || Find((string)m["NoticeId"]) != null) return ApiReply.Ok(false);
            m["AddDate"] = DateTime.Now;
            notices.Add(m);
            return ApiReply.Ok(true);
        }

        /// <summary>
        /// 修改时保留发布时间
        /// </summary>
        ApiReply UpdateNotice(ApiRequest r)
        {
            var m = r.Json();
            var old = IsValid(m) ? Find((string)m["NoticeId"]) : null;
            if (old == null) return ApiReply.Ok(false);
            m["AddDate"] = old["AddDate"];
            notices[notices.IndexOf(old)] = m;
            return ApiReply.Ok(true);
        }

        /// <summary>
        /// AddNoticeModel；图片的缩略图为完整地址（编辑界面直接显示）
        /// </summary>
        ApiReply GetNoticeForUpdate(ApiRequest r)
        {
            var n = Find(r["noticeId"]);
            if (n == null) return ApiReply.Fail(Status.ParamError, "通知不存在");
            var m = (JObject)n.DeepClone();
            foreach (var p in Items(m["PhotoList"]))
            {
                p["Thumbnail"] = Thumbnail(p);
            }
            return ApiReply.Ok(m);
        }

        static IEnumerable<JObject> Items(JToken list)
        {
            return list is JArray ? list.OfType<JObject>() : Enumerable.Empty<JObject>();
        }

        /// <summary>
        /// 没有缩略图的图片用原图
        /// </summary>
        string Thumbnail(JObject file)
        {
            string thumbnail = (string)file["Thumbnail"];
            return db.Url(string.IsNullOrEmpty(thumbnail) ? (string)file["FilePath"] : thumbnail);
        }

        /// <summary>
        /// NoticeListModel：图片、视频、链接、附件换成列表的模型，文件为完整地址
        /// </summary>
        object ToListModel(JObject n)
        {
            var adder = db.FindAccount((string)n["AdderId"]);
            var video = n["VideoInfo"] as JObject;
            var link = n["Link"] as JObject;
            var file = n["FileInfo"] as JObject;
            return new
            {
                NoticeId = (string)n["NoticeId"],
                Title = (string)n["Title"],
                Content = (string)n["Content"],
                LimitUser = (int)n["LimitUser"],
                AdderId = (string)n["AdderId"],
                AdderName = adder == null ? string.Empty : adder.TeacherName,
                AddDate = (DateTime)n["AddDate"],
                PhotoList = Items(n["PhotoList"]).OrderBy(p => (int)p["OrderNum"]).Select(p => new
                {
                    PhotoId = (string)p["Id"], PhotoName = (string)p["FileName"], Thumbnail = Thumbnail(p), PhotoPath = db.Url((string)p["FilePath"]), OrderNum = (int)p["OrderNum"]
                }).ToList(),
                VideoInfo = video == null ? null : new
                {
                    VideoId = (string)video["Id"], VideoName = (string)video["FileName"], CoverImg = db.Url((string)video["Thumbnail"]), Mp4Path = db.Url((string)video["FilePath"])
                },
                Link = link == null ? null : new
                {
                    Id = (string)link["Id"], LinkTitle = (string)link["FileName"], LinkLogo = db.Url((string)link["Thumbnail"]), LinkUrl = (string)link["FilePath"]
                },
                FileInfo = file == null ? null : new
                {
                    Id = (string)file["Id"], FileName = (string)file["FileName"], CoverImg = db.Url((string)file["Thumbnail"]), FilePath = db.Url((string)file["FilePath"]), FileSize = (double)file["FileSize"]
                },
                IsAllowComment = (int)n["IsAllowComment"],
                CommentNum = CommentRoutes.CountOf(db, (string)n["NoticeId"]),
                IsDel = false
            };
        }
    }
}
