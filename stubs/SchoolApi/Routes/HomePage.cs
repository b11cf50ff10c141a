// 学校 Web API 的替身（stand-in）：/api/HomePage 首页的总数、幼儿考勤与班级考勤统计图、班级/教师/家长排行榜，
// 都由替身现有的数据算出（BaseInfo 的年级、班级、幼儿，StudentAttendRoutes 的刷卡，WorkbookData 的作品集与作品）。
using System;
using System.Collections.Generic;
using System.Linq;

namespace SchoolApi.Routes
{
    public class HomePageRoutes : IRoutes
    {
        Store db;
        BaseInfo info;
        WorkbookData works;

        public void Register(ApiServer api)
        {
            db = api.Store;
            info = BaseInfo.Of(db);
            works = WorkbookData.Of(db);
            api.Add("/api/HomePage/GetCountModel", GetCountModel);
            api.Add("/api/HomePage/GetSearchOptions", GetSearchOptions);
            api.Add("/api/HomePage/GetStudentAttendStatistics", GetStudentAttendStatistics);
            api.Add("/api/HomePage/GetClassStatistics", GetClassStatistics);
            api.Add("/api/HomePage/GetClassRanking", r => Ranking(info.ClassesOf(r["yearId"], null).Select(c => new KeyValuePair<string, int>(c.Name, FilesOfClass(c.Id).Count()))));
            api.Add("/api/HomePage/GetTeacherRanking", GetTeacherRanking);
            api.Add("/api/HomePage/GetParentRanking", GetParentRanking);
        }

        #region 数据范围
        /// <summary>
        /// 班级（classId 不为空时）、年级或当前学年全部班级中现在在班的幼儿
        /// </summary>
        List<string> StudentIdsOf(string gradeId, string classId)
        {
            var classIds = string.IsNullOrEmpty(classId) ? info.ClassesOf(db.School.CurrentYearId, gradeId).Select(c => c.Id).ToList() : new List<string> { classId };
            return info.StudentClasses.Where(x => x.EndDate == null && classIds.Contains(x.ClassId)).Select(x => x.StudentId).Distinct().ToList();
        }

        IEnumerable<Workbook> BooksOfYear(string yearId)
        {
            var classIds = info.ClassesOf(yearId, null).Select(c => c.Id).ToList();
            return works.Books.Where(b => classIds.Contains(b.ClassId));
        }

        IEnumerable<WorkbookFile> FilesOfClass(string classId)
        {
            return works.Files.Where(f => works.Books.Any(b => b.Id == f.BookId && b.ClassId == classId));
        }

        IEnumerable<WorkbookFile> FilesOfYear(string yearId)
        {
            var bookIds = BooksOfYear(yearId).Select(b => b.Id).ToList();
            return works.Files.Where(f => bookIds.Contains(f.BookId));
        }

        /// <summary>
        /// startDate~endDate 中到今天为止的上学日，每天刷过卡的幼儿数
        /// </summary>
        List<KeyValuePair<DateTime, int>> AttendByDay(ApiRequest r, List<string> ids)
        {
            var signs = StudentAttendRoutes.SignsOf(db);
            return StudentAttendRoutes.Days(db, r).Select(d => new KeyValuePair<DateTime, int>(d,
                signs.Where(s => s.SignTime.Date == d && ids.Contains(s.StudentId)).Select(s => s.StudentId).Distinct().Count())).ToList();
        }

        /// <summary>
        /// RankingModel：按分数从高到低，前 10 名
        /// </summary>
        static ApiReply Ranking(IEnumerable<KeyValuePair<string, int>> scores)
        {
            return ApiReply.Ok(scores.OrderByDescending(x => x.Value).Take(10)
                .Select((x, i) => new { DisplayName = x.Key, Score = (double)x.Value, OrderNum = i + 1 }).ToList());
        }
        #endregion

        /// <summary>
        /// CountModel：学年在班幼儿、在职教师、作品中的图片与视频、作品集
        /// </summary>
        ApiReply GetCountModel(ApiRequest r)
        {
            string yearId = r["yearId"];
            var classIds = info.ClassesOf(yearId, null).Select(c => c.Id).ToList();
            var files = FilesOfYear(yearId).ToList();
            return ApiReply.Ok(new
            {
                ChildCount = info.StudentClasses.Where(x => x.EndDate == null && classIds.Contains(x.ClassId)).Select(x => x.StudentId).Distinct().Count(),
                TeacherCount = db.Accounts.Count(a => info.TeacherOf(a).Status == 0),
                PhotoCount = files.Count(f => f.FileType == 1),
                VideoCount = files.Count(f => f.FileType == 2),
                WorkbookCount = BooksOfYear(yearId).Count()
            });
        }

        /// <summary>
        /// 筛选项：{"年级列表": 全部 + 学年的年级（OptionType 0）, "班级列表": 各班（OptionType 1，ParentId 为年级）}
        /// </summary>
        ApiReply GetSearchOptions(ApiRequest r)
        {
            string yearId = r["yearId"];
            var grades = new List<object> { new { Id = string.Empty, DisplayName = "全部", OptionType = 0, ParentId = string.Empty, OrderNum = 0 } };
            grades.AddRange(info.Grades.Where(g => g.YearId == yearId).OrderBy(g => g.Level)
                .Select(g => new { g.Id, DisplayName = g.Name, OptionType = 0, ParentId = string.Empty, OrderNum = g.Level }));
            var classes = info.ClassesOf(yearId, null).Select(c => new { c.Id, DisplayName = c.Name, OptionType = 1, ParentId = c.GradeId, c.OrderNum }).ToList();
            return ApiReply.Ok(new Dictionary<string, object> { { "年级列表", grades }, { "班级列表", classes } });
        }

        /// <summary>
        /// 日期 -> 当天出勤的幼儿数
        /// </summary>
        ApiReply GetStudentAttendStatistics(ApiRequest r)
        {
            return ApiReply.Ok(AttendByDay(r, StudentIdsOf(r["gradeId"], r["classId"])).ToDictionary(x => x.Key, x => x.Value));
        }

        /// <summary>
        /// ClassStatisticsModel：每天的应到、实到、缺勤人数（图上各为一条）
        /// </summary>
        ApiReply GetClassStatistics(ApiRequest r)
        {
            var ids = StudentIdsOf(r["gradeId"], r["classId"]);
            var list = new List<object>();
            foreach (var d in AttendByDay(r, ids))
            {
                list.Add(new { ItemDate = d.Key, ItemName = "应到", ItemNum = ids.Count });
                list.Add(new { ItemDate = d.Key, ItemName = "实到", ItemNum = d.Value });
                list.Add(new { ItemDate = d.Key, ItemName = "缺勤", ItemNum = ids.Count - d.Value });
            }
            return ApiReply.Ok(list);
        }

        /// <summary>
        /// 教师排行：布置的作品集数 + 点评的作品数（学年内）
        /// </summary>
        ApiReply GetTeacherRanking(ApiRequest r)
        {
            var books = BooksOfYear(r["yearId"]).ToList();
            var files = FilesOfYear(r["yearId"]).ToList();
            return Ranking(db.Accounts.Where(a => info.TeacherOf(a).Status == 0)
                .Select(a => new KeyValuePair<string, int>(a.TeacherName, books.Count(b => b.TeacherId == a.Id) + files.Count(f => f.CommentTeacherId == a.Id))));
        }

        /// <summary>
        /// 家长排行：幼儿交的作品数（学年内），以“幼儿名 + 主要联系人称呼”显示
        /// </summary>
        ApiReply GetParentRanking(ApiRequest r)
        {
            var files = FilesOfYear(r["yearId"]).ToList();
            return Ranking(files.Select(f => f.StudentId).Distinct().Select(id =>
            {
                var s = info.Students.FirstOrDefault(x => x.Id == id);
                var relation = info.MainRelationOf(id);
                return new KeyValuePair<string, int>((s == null ? string.Empty : s.Name) + (relation == null ? string.Empty : relation.RelationName), files.Count(f => f.StudentId == id));
            }));
        }
    }
}
