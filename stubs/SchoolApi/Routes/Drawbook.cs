// 学校 Web API 的替身（stand-in）：/api/Drawbook 幼儿园的绘本与绘本页。
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace SchoolApi.Routes
{
    public class DrawbookRoutes : IRoutes
    {
        /// <summary>
        /// 绘本的年龄段：Id、名称
        /// </summary>
        static readonly string[][] Grades = { new[] { "1", "小班" }, new[] { "2", "中班" }, new[] { "3", "大班" } };

        class Image
        {
            public string Id, ImagePath, Thumbnail;
            public int OrderNum;
        }

        /// <summary>
        /// AddDrawbookModel 的字段
        /// </summary>
        class Drawbook
        {
            public string Id, BookName, Intro, GradeId, CoverImg, UploaderId, SchoolId;
            public List<Image> ImageList;
            public DateTime AddDate;
        }

        Store db;
        readonly List<Drawbook> books = new List<Drawbook>();

        public void Register(ApiServer api)
        {
            db = api.Store;
            api.Add("/api/Drawbook/GetDrawbookGrades", r => ApiReply.Ok(Grades.Select(g => new { Id = g[0], DicName = g[1] }).ToList()));
            api.Add("/api/Drawbook/GetDrawbookListNum", r => ApiReply.Ok(BooksOf(r).Count()));
            api.Add("/api/Drawbook/GetDrawbookList", r => ApiReply.Ok(r.Page(BooksOf(r))
                .Select(b => new { BookId = b.Id, b.BookName, b.Intro, CoverImg = db.Url(b.CoverImg), b.AddDate, GradeName = GradeName(b.GradeId) }).ToList()));
            api.Add("/api/Drawbook/GetSingleDrawbook", GetSingleDrawbook);
            api.Add("/api/Drawbook/AddDrawbook", r => Save(r, true));
            api.Add("/api/Drawbook/UpdateDrawbook", r => Save(r, false));
            api.Add("/api/Drawbook/DelDrawbook", r => ApiReply.Ok(books.RemoveAll(b => b.Id == JsonConvert.DeserializeObject<string>(r.Body)) > 0));
        }

        static string GradeName(string gradeId)
        {
            var g = Grades.FirstOrDefault(x => x[0] == gradeId);
            return g == null ? string.Empty : g[1];
        }

        /// <summary>
        /// 学校的绘本，gradeId 不空时为该年龄段的，书名含 searchContent 的，新加的在前
        /// </summary>
        IEnumerable<Drawbook> BooksOf(ApiRequest r)
        {
            string gradeId = r["gradeId"], search = r["searchContent"];
            return books.AsEnumerable().Reverse().Where(b => b.SchoolId == r["schoolId"] && (string.IsNullOrEmpty(gradeId) || b.GradeId == gradeId)
                && (string.IsNullOrEmpty(search) || b.BookName.Contains(search)));
        }

        /// <summary>
        /// DrawbookModel：绘本页按 OrderNum 排，路径为完整地址
        /// </summary>
        ApiReply GetSingleDrawbook(ApiRequest r)
        {
            var b = books.FirstOrDefault(x => x.Id == r["bookId"]);
            if (b == null) return ApiReply.Fail(Status.ParamError, "绘本不存在");
            return ApiReply.Ok(new
            {
                b.Id,
                b.BookName,
                b.Intro,
                b.GradeId,
                GradeName = GradeName(b.GradeId),
                CoverImg = db.Url(b.CoverImg),
                ImageList = b.ImageList.OrderBy(i => i.OrderNum).Select(i => new { i.Id, ImagePath = db.Url(i.ImagePath), Thumbnail = db.Url(i.Thumbnail), i.OrderNum }).ToList()
            });
        }

        /// <summary>
        /// 新增时 Id 已存在、修改时 Id 不存在或书名为空的，答复 false；修改时保留原添加日期
        /// </summary>
        ApiReply Save(ApiRequest r, bool isNew)
        {
            var m = JsonConvert.DeserializeObject<Drawbook>(r.Body);
            var old = books.FirstOrDefault(b => b.Id == m.Id);
            if (string.IsNullOrWhiteSpace(m.BookName) || isNew != (old == null)) return ApiReply.Ok(false);
            m.ImageList = m.ImageList ?? new List<Image>();
            m.AddDate = isNew ? DateTime.Now : old.AddDate;
            if (old != null) books[books.IndexOf(old)] = m;
            else books.Add(m);
            return ApiReply.Ok(true);
        }
    }
}
