/*
 * Drives notices, notice and news comments, and workbooks through the request handlers against the
 * SchoolApi server in the shared fixture. The constructor logs in and sets ConfigBase.SchoolId
 * first, because the handler constructors read those statics. Notice and comment data are created
 * through the API. Workbook data has no add request, so it is written directly into the server's
 * in-memory store under a lock. Each test then reads that data back through the list, count and
 * statistics handlers. The store is shared across tests, so searches are narrowed by a title key,
 * a fresh object id or a fresh school year to keep earlier data out of the assertions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.Comment;
using Quabetor.HttpRequest.Models.Notice;
using Quabetor.HttpRequest.Models.Workbook;
using Newtonsoft.Json.Linq;
using SchoolApi;
using SchoolApi.Routes;
using Xunit;
using static SchoolPlat.Tests.ApiFixture;

namespace SchoolPlat.Tests
{
    /// <summary>
    /// SchoolDynamic: notices and their comments, the school news' comments, workbooks and their statistics,
    /// driven through the handlers their view models call, with the arguments they pass, against stubs/SchoolApi.
    /// </summary>
    [Collection("Api")]
    public class SchoolDynamicTests
    {
        /// <summary>
        /// Fixture shared through the "Api" collection; every test here reads and writes its server
        /// store.
        /// </summary>
        private readonly ApiFixture api;

        public SchoolDynamicTests(ApiFixture api)
        {
            this.api = api;
            // Each test class instance is built per test, so every test starts with a fresh token
            // and the fixture's school id.
            api.Login();
            ConfigBase.SchoolId = api.Server.Store.School.Id;
        }

        #region 通知动态
        /// <summary>
        /// UCEditNoticeViewModel.SaveCommand for a new notice: every grade and user type ticked, photos numbered from 1.
        /// The AddNoticeModel's fields are posted as JSON: serializing the model itself reads ViewModelBase.IsInDesignMode (WPF).
        /// </summary>
        static JObject SaveNewNotice(string title, params string[] photoPaths)
        {
            // An anonymous object is converted with JObject.FromObject. Photos get OrderNum i + 1,
            // so two paths are numbered 1 and 2. LimitUser 0 and a single grade id are sent as the
            // save command passes them.
            var model = JObject.FromObject(new
            {
                NoticeId = Guid.NewGuid().ToString(), SchoolId = ConfigBase.SchoolId, Title = title, Content = "内容", AdderId = ConfigBase.UserId,
                LimitGradeIdList = new List<string> { "g1" }, LimitUser = 0, IsAllowComment = 1,
                PhotoList = photoPaths.Select((p, i) => new { Id = Guid.NewGuid().ToString(), FileName = p, FilePath = p, OrderNum = i + 1 }).ToList()
            });
            Assert.True(Done(new AddNoticeHandler().PostWithJWT(model)));
            // The JObject is returned so callers can read the NoticeId and AdderId it was saved
            // with.
            return model;
        }

        /// <summary>
        /// UCNoticeListViewModel.LoadNoticeCount and LoadNoticeList (page size 10)
        /// </summary>
        static List<NoticeListModel> NoticePage(string search, int page, out int total)
        {
            // The count and the page use the same trimmed search text, so the total matches the
            // rows the list can return.
            total = Data<int>(new GetNoticeNumHandler(ConfigBase.SchoolId, search.Trim()).GetWithJWT());
            // Rows are requested by 1-based inclusive bounds: page 1 is rows 1 to 10, page 2 is
            // rows 11 to 20.
            return Data<List<NoticeListModel>>(new GetNoticeListHandler(ConfigBase.SchoolId, search.Trim(), (page - 1) * 10 + 1, page * 10).GetWithJWT());
        }

        [Fact]
        public void Notice_SavedThenEdited_IsListedWithItsPhotosInOrder()
        {
            // The title doubles as the search text, so the list below should hold only this test's
            // notice.
            string key = Unique("通知");
            var added = SaveNewNotice(key, "/notice/a.jpg", "/notice/b.jpg");

            // UCEditNoticeViewModel.InitNotice, then SaveCommand with the new title and the photos reordered by drag and drop
            var model = Data<JObject>(new GetNoticeForUpdateHandler((string)added["NoticeId"]).GetWithJWT());
            // The returned photo carries the server base address before the stored path, not the
            // bare path that was saved.
            Assert.Equal(api.Server.BaseAddress + "/notice/a.jpg", (string)model["PhotoList"][0]["Thumbnail"]);
            model["Title"] = key + "改";
            // The two OrderNum values are swapped, so b.jpg should be listed first after the
            // update.
            model["PhotoList"][0]["OrderNum"] = 2;
            model["PhotoList"][1]["OrderNum"] = 1;
            Assert.True(Done(new UpdateNoticeHandler().PostWithJWT(model)));

            int total;
            // Single also asserts that the search matched exactly one notice.
            var row = NoticePage(key, 1, out total).Single();
            Assert.Equal(1, total);
            Assert.Equal(key + "改", row.Title);
            Assert.Equal(new[] { api.Server.BaseAddress + "/notice/b.jpg", api.Server.BaseAddress + "/notice/a.jpg" }, row.PhotoList.Select(p => p.PhotoPath));
            // AdderName is not sent on save. It is resolved from the logged-in account's
            // TeacherName in the server settings.
            Assert.Equal(api.Server.Store.Settings.Account.TeacherName, row.AdderName);
        }

        [Fact]
        public void Notice_Deleted_LeavesTheList()
        {
            string key = Unique("删除");
            var added = SaveNewNotice(key);
            // DelNoticeHandler takes the id together with the deleting user rather than a bare id.
            var del = new PubDelModel { Id = (string)added["NoticeId"], UserId = ConfigBase.UserId };

            // UCNoticeListViewModel.DelNotice
            Assert.True(Done(new DelNoticeHandler().PostWithJWT(del)));
            int total;
            Assert.Empty(NoticePage(key, 1, out total));
            // The count and the page must agree after the delete, not just the page.
            Assert.Equal(0, total);
        }

        /// <summary>
        /// UCCommentListViewModel.ReplyCommand: the reply goes under the first-level comment
        /// </summary>
        static AddCommentModel Reply(string objectId, string adderId, CommentModel to)
        {
            // Replies stay two levels deep. A reply to a first-level comment C (empty ParentId)
            // gets ParentId C, and a reply to reply R (whose ParentId is C) also gets C. ReplyId
            // and ReplyUserName name the sender being answered.
            return new AddCommentModel
            {
                CommentId = Guid.NewGuid().ToString(), ObjectId = objectId, Content = "回复", ObjectSenderId = adderId,
                ParentId = string.IsNullOrEmpty(to.ParentId) ? to.CommentId : to.ParentId, UserId = ConfigBase.UserId,
                ReplyId = to.SenderId, ReplyUserName = to.SenderName
            };
        }

        [Fact]
        public void NoticeComments_Reply_ThenDeleteRemovesTheThread()
        {
            string key = Unique("评论");
            var notice = SaveNewNotice(key);
            string noticeId = (string)notice["NoticeId"];
            // a first-level comment, as the parents' app adds it
            Assert.True(Done(new AddCommentHandler().PostWithJWT(new AddCommentModel { CommentId = Guid.NewGuid().ToString(), ObjectId = noticeId, Content = "收到", UserId = ConfigBase.UserId })));
            // Notice comment pages are requested from 0, while news comment pages on 209 start
            // from 1.
            var comment = Data<List<CommentModel>>(new GetCommentListByPageHandler(noticeId, ConfigBase.UserId, 0, 20).GetWithJWT()).Single();

            Assert.True(Done(new AddCommentHandler().PostWithJWT(Reply(noticeId, (string)notice["AdderId"], comment))));
            // Only first-level comments are counted: one comment plus its reply gives 1, not 2.
            // The notice list's CommentNum on 193 gives the same number.
            Assert.Equal(1, Data<int>(new GetCommentNumHandler(noticeId).GetWithJWT()));
            int total;
            Assert.Equal(1, NoticePage(key, 1, out total).Single().CommentNum);
            Assert.Equal("回复", Data<List<CommentModel>>(new GetCommentListByPageHandler(noticeId, ConfigBase.UserId, 0, 20).GetWithJWT()).Single().ChildComment.Single().Content);

            // Deleting the first-level comment alone brings the count to 0, so its reply no longer
            // appears under the notice.
            Assert.True(Done(new DelCommentHandler().PostWithJWT(new PubDelModel { Id = comment.CommentId, UserId = ConfigBase.UserId })));
            Assert.Equal(0, Data<int>(new GetCommentNumHandler(noticeId).GetWithJWT()));
        }
        #endregion

        #region 园内资讯的评论
        [Fact]
        public void NewsComments_Reply_AndDelete()
        {
            // A fresh GUID stands in for the news item: no news is created, and comments are
            // stored against the id alone.
            string newsId = Guid.NewGuid().ToString();
            Assert.True(Done(new AddNewsCommentHandler().PostWithJWT(new AddCommentModel { CommentId = Guid.NewGuid().ToString(), ObjectId = newsId, Content = "评论", UserId = ConfigBase.UserId })));

            // UCNewsCommentListViewModel: 20 a page, from 1
            var comment = Data<List<CommentModel>>(new GetNewsCommentListHandler(newsId, 1, 20).GetWithJWT()).Single();
            // The reply is built with the current user as the object sender, since no news author
            // exists.
            Assert.True(Done(new AddNewsCommentHandler().PostWithJWT(Reply(newsId, ConfigBase.UserId, comment))));
            Assert.Equal(1, Data<int>(new GetNewsCommentNumHandler(newsId).GetWithJWT()));
            Assert.Equal("回复", Data<List<CommentModel>>(new GetNewsCommentListHandler(newsId, 1, 20).GetWithJWT()).Single().ChildComment.Single().Content);

            // Unlike DelCommentHandler, the news delete posts the bare comment id.
            Assert.True(Done(new DelNewsCommentHandler().PostWithJWT(comment.CommentId)));
            Assert.Equal(0, Data<int>(new GetNewsCommentNumHandler(newsId).GetWithJWT()));
        }
        #endregion

        #region 作品集
        /// <summary>
        /// What the teachers' and parents' app adds (this client adds none): a year with one class of two students,
        /// one workbook where the first student handed in an excellent, commented work and the second a plain one,
        /// and an older workbook nobody handed in.
        /// </summary>
        Workbook NewWorkbook(out SchoolClass c, out Student[] students)
        {
            // The lock is held while adding, so these writes do not interleave with other code
            // that locks the same store.
            lock (api.Server.Store)
            {
                var info = BaseInfo.Of(api.Server.Store);
                // The year runs from one year back to one year ahead, so today always falls inside
                // it.
                var year = new SchoolYear { Id = Store.NewId(), Name = "作品学年", StartDate = DateTime.Today.AddYears(-1), EndDate = DateTime.Today.AddYears(1) };
                var grade = new Grade { Id = Store.NewId(), YearId = year.Id, Name = "中班", Level = 2 };
                c = new SchoolClass { Id = Store.NewId(), GradeId = grade.Id, Name = "中一班", OrderNum = 1 };
                students = new[] { new Student { Id = Store.NewId(), Name = "小明" }, new Student { Id = Store.NewId(), Name = "小红" } };
                info.Years.Add(year);
                info.Grades.Add(grade);
                info.Classes.Add(c);
                for (int i = 0; i < students.Length; i++)
                {
                    info.Students.Add(students[i]);
                    // StudentNo follows the array order, 小明 = 1 and 小红 = 2. The name lists
                    // asserted later expect that order.
                    info.StudentClasses.Add(new StudentClass { Id = Store.NewId(), StudentId = students[i].Id, ClassId = c.Id, StudentNo = i + 1, StartDate = year.StartDate });
                }
                var data = WorkbookData.Of(api.Server.Store);
                var book = new Workbook { Id = Store.NewId(), Name = "画春天", ClassId = c.Id, TypeName = "绘画", TeacherId = ConfigBase.UserId, AddDate = DateTime.Now };
                // Added 40 days back, which is always before one month ago, because a month is at
                // most 31 days. It counts in the class list but not in the last-month statistics.
                data.Books.Add(new Workbook { Id = Store.NewId(), Name = "折纸", ClassId = c.Id, TypeName = "手工", TeacherId = ConfigBase.UserId, AddDate = DateTime.Now.AddDays(-40) });
                data.Books.Add(book);
                // Only the first student's work is excellent and commented. Both rates and the
                // excellent counts below are derived from this pair of files.
                data.Files.Add(new WorkbookFile { Id = Store.NewId(), BookId = book.Id, StudentId = students[0].Id, FileType = 1, FilePath = "/workbook/1.jpg", IsExcellent = true, AddDate = DateTime.Now, CommentId = Store.NewId(), CommentContent = "很好", CommentTeacherId = ConfigBase.UserId });
                data.Files.Add(new WorkbookFile { Id = Store.NewId(), BookId = book.Id, StudentId = students[1].Id, FileType = 1, FilePath = "/workbook/2.jpg", AddDate = DateTime.Now });
                return book;
            }
        }

        string YearOf(SchoolClass c)
        {
            // The year is found through the class's grade, because a class carries only its
            // GradeId.
            return BaseInfo.Of(api.Server.Store).GradeOf(c).YearId;
        }

        [Fact]
        public void Workbooks_FilteredByClass_ShowTheirCountsAndRates()
        {
            SchoolClass c;
            Student[] students;
            var book = NewWorkbook(out c, out students);
            string yearId = YearOf(c);

            // UCWorkbookListViewModel.LoadWorkbookNum and LoadWorkbookList (page 1 of 50)
            Assert.Equal(2, Data<int>(new GetWorkbookTotalNumHandler(yearId, c.GradeId, c.Id, string.Empty).GetWithJWT()));
            var list = Data<List<WorkbookListModel>>(new GetWorkbookListHandler(yearId, c.GradeId, c.Id, string.Empty, 1, 50).GetWithJWT());

            // Newest first: 画春天 (added now) comes before 折纸 (added 40 days ago).
            Assert.Equal(new[] { "画春天", "折纸" }, list.Select(b => b.BookName));
            Assert.Equal(new[] { 2, 0 }, list.Select(b => b.AttendNum));
            Assert.Equal(1, list[0].ExcellentNum);
            // Two of two students handed in, giving 100. One of those two works has a comment,
            // giving 50.
            Assert.Equal(100, list[0].AttendRate);
            Assert.Equal(50, list[0].CommentRate);
        }

        [Fact]
        public void Workbook_Played_GivesAllOrExcellentPages()
        {
            SchoolClass c;
            Student[] students;
            var book = NewWorkbook(out c, out students);

            // PlayOpusSetWindowViewModel.LoadWorkbookInfo: one page a student
            var all = Data<WorkbookInfoModel>(new GetWorkbookInfoHandler(book.Id).GetWithJWT());
            var excellent = Data<WorkbookInfoModel>(new GetExcellentWorkbookInfoHandler(book.Id).GetWithJWT());
            // LoadStudentWorkbookInfo: one page a workbook
            var studentFiles = Data<List<WorkbookFileModel>>(new GetStudentFileListHandler(YearOf(c), students[0].Id).GetWithJWT());

            Assert.Equal(new[] { "小明", "小红" }, all.FileList.Select(f => f.StudentName));
            // File paths come back with the server base address before the stored path.
            Assert.Equal(api.Server.BaseAddress + "/workbook/1.jpg", all.FileList[0].FilePath);
            Assert.Equal("很好", excellent.FileList.Single().CommentInfo.Content);
            // The first student handed in only in 画春天, so their file list has one row.
            Assert.Equal("画春天", studentFiles.Single().BookName);
            Assert.Equal(1, Data<List<WorkbookFileModel>>(new GetStudentExcellentFileListHandler(YearOf(c), students[0].Id).GetWithJWT()).Count);
        }

        [Fact]
        public void WorkbookStatistics_CountClassesStudentsAndExcellentWorks()
        {
            SchoolClass c;
            Student[] students;
            NewWorkbook(out c, out students);
            string yearId = YearOf(c);

            // UCClassStatisticsListViewModel: the last month; the older workbook falls outside it
            var classes = Data<List<WorkbookClassStatisticsModel>>(new GetWorkbookClassStatisticsListHandler(yearId, c.GradeId, DateTime.Now.AddMonths(-1).Date, DateTime.Now).GetWithJWT());
            // UCStudentStatisticsListViewModel and UCExcellentStatisticsListViewModel
            var studentRows = Data<List<WorkbookStudentStatisticsModel>>(new GetWorkbookStudentStatisticsListHandler(yearId, c.GradeId, c.Id, string.Empty).GetWithJWT());
            // Filtered by the student name only. The fresh year keeps out any 小明 added by the
            // other workbook tests.
            var excellent = Data<List<WorkbookFileModel>>(new GetExcellentWorkbookFileListHandler(yearId, string.Empty, string.Empty, "小明", 1, 50).GetWithJWT());

            Assert.Equal(1, classes.Single().BookNum);
            Assert.Equal(1, classes.Single().ExcellentNum);
            Assert.Equal(new[] { "小明", "小红" }, studentRows.Select(s => s.StudentName));
            Assert.Equal(new[] { 1, 0 }, studentRows.Select(s => s.ExcellentNum));
            // With no grade, class or name filter, the year still has just the one excellent file.
            Assert.Equal(1, Data<int>(new GetExcellentWorkbookFileNumHandler(yearId, string.Empty, string.Empty, string.Empty).GetWithJWT()));
            Assert.Equal("中一班", excellent.Single().ClassName);
        }
        #endregion
    }
}
