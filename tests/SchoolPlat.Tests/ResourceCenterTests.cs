/*
 * Tests the picture book and music screens against the stub server, calling the same handlers with
 * the same arguments their view models use. AddBook uploads the pages, saves a book and returns
 * the model it sent, so tests can compare what the server reads back. Count and Page give the
 * total and a window of the list for a grade and search text. Every test logs in first and sets
 * the school id that all the handlers are built with.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.Music;
using Xunit;
using static SchoolPlat.Tests.ApiFixture;

namespace SchoolPlat.Tests
{
    /// <summary>
    /// ResourceCenter: the picture books and music screens, driven through the handlers their view models call,
    /// with the arguments they pass, against stubs/SchoolApi.
    /// </summary>
    [Collection("Api")]
    public class ResourceCenterTests
    {
        readonly ApiFixture api;

        public ResourceCenterTests(ApiFixture api)
        {
            this.api = api;
            // Logging in and setting SchoolId come before any helper runs, because every handler
            // here reads ConfigBase.SchoolId or ConfigBase.UserId.
            api.Login();
            ConfigBase.SchoolId = api.Server.Store.School.Id;
        }

        #region 绘本管理
        /// <summary>
        /// UCEditDrawbookViewModel.Save: pages uploaded, the first page is the cover
        /// </summary>
        static AddDrawbookModel AddBook(string name, string gradeId, params byte[][] pages)
        {
            var model = new AddDrawbookModel { Id = Guid.NewGuid().ToString(), BookName = name, Intro = "简介", GradeId = gradeId, UploaderId = ConfigBase.UserId, SchoolId = ConfigBase.SchoolId };
            // Each page is uploaded separately, and OrderNum is its index from 0, so the first
            // page passed in comes first.
            model.ImageList = pages.Select((p, i) => new DrawbookImageModel { Id = Guid.NewGuid().ToString(), ImagePath = Upload(ConfigBase.SoftConfigInfo.PathDrawbook, p, ".dat"), OrderNum = i }).ToList();
            // The cover is the first page's server path, so AddBook needs at least one page; with
            // none, ImageList[0] throws.
            model.CoverImg = model.ImageList[0].ImagePath;
            Assert.True(Done(new AddDrawbookHandler().PostWithJWT(model)));
            return model;
        }

        static int Count(string gradeId, string search)
        {
            return Convert.ToInt32(new GetDrawbookListNumHandler(ConfigBase.SchoolId, gradeId, search).GetWithJWT().Data);
        }

        static List<DrawbookListModel> Page(string gradeId, string search, int page, int pageSize)
        {
            // Page n of size s covers items (n-1)*s+1 to n*s, for example page 2 of 20 is items 21
            // to 40.
            return Data<List<DrawbookListModel>>(new GetDrawbookListHandler(ConfigBase.SchoolId, gradeId, search, (page - 1) * pageSize + 1, page * pageSize).GetWithJWT());
        }

        [Fact]
        public void AddDrawbooks_AreCountedAndListedByGradeAndSearch()
        {
            var grades = Data<List<DicModel>>(new GetDrawbookGradesHandler().GetWithJWT());
            string key = Unique("熊");
            // The two books share the search key but have different grades, so only the grade
            // filter keeps the count at 1.
            var book = AddBook(key + "一", grades[1].Id, new byte[] { 1 });
            AddBook(key + "二", grades[0].Id, new byte[] { 2 });

            Assert.Equal(1, Count(grades[1].Id, key));
            var row = Page(grades[1].Id, key, 1, 20).Single();
            Assert.Equal(book.BookName, row.BookName);
            Assert.Equal(grades[1].DicName, row.GradeName);
            // The list gives the cover as BaseUrl plus the path that was saved, not the saved path
            // alone.
            Assert.Equal(ConfigBase.SoftConfigInfo.BaseUrl + book.CoverImg, row.CoverImg);
        }

        [Fact]
        public void EditDrawbook_ReorderedPages_AreReadBackInOrder_DeleteRemovesIt()
        {
            var grade = Data<List<DicModel>>(new GetDrawbookGradesHandler().GetWithJWT()).Last();
            var book = AddBook(Unique("月亮"), grade.Id, new byte[] { 10, 11 }, new byte[] { 20, 21 });
            var read = Data<DrawbookModel>(new GetSingleDrawbookHandler(book.Id).GetWithJWT());
            // The image paths read back are downloaded as they are, and the first one gives the
            // first page's bytes.
            Assert.Equal(new byte[] { 10, 11 }, new WebClient().DownloadData(read.ImageList[0].ImagePath));

            // Drop + SortOrderNum: the second page moved to the front; unchanged pages keep their read-back paths
            var pages = read.ImageList;
            // The pages are reversed in the list that was read back and then renumbered from 0, so
            // each page keeps its read-back path and only its order changes.
            pages.Reverse();
            for (int i = 0; i < pages.Count; i++) pages[i].OrderNum = i;
            // The cover is set again to the new first page.
            var model = new AddDrawbookModel { Id = book.Id, BookName = read.BookName + "改", Intro = read.Intro, GradeId = read.GradeId, UploaderId = ConfigBase.UserId, SchoolId = ConfigBase.SchoolId, ImageList = pages, CoverImg = pages[0].ImagePath };
            Assert.True(Done(new UpdateDrawbookHandler().PostWithJWT(model)));

            var again = Data<DrawbookModel>(new GetSingleDrawbookHandler(book.Id).GetWithJWT());
            Assert.Equal(model.BookName, again.BookName);
            Assert.Equal(new byte[] { 20, 21 }, new WebClient().DownloadData(again.ImageList[0].ImagePath));

            Assert.True(Done(new DelDrawbookHandler().PostWithJWT(book.Id)));
            // The search uses the new name, so a count of 0 shows the renamed book is gone.
            Assert.Equal(0, Count(grade.Id, model.BookName));
        }
        #endregion

        #region 音乐管理
        static List<MusicMenuModel> Types()
        {
            return Data<List<MusicMenuModel>>(new GetAllMusicTypeHandler(ConfigBase.SchoolId).GetWithJWT());
        }

        [Fact]
        public void MusicTypes_AddRenameDelete()
        {
            // UCMusicTypeListViewModel: adding sends the school id as AdderId, renaming the user id
            var type = new AddMusicMenu { Id = Guid.NewGuid().ToString(), MenuName = Unique("儿歌"), Des = "描述", AdderId = ConfigBase.SchoolId };
            Assert.True(Done(new AddMusicTypeHandler().PostWithJWT(type)));

            var rename = new AddMusicMenu { Id = type.Id, MenuName = type.MenuName + "改", Des = "新描述", AdderId = ConfigBase.UserId };
            Assert.True(Done(new UpdateMusicTypeHandler().PostWithJWT(rename)));
            // The list's MenuId is the Id sent when the type was added.
            var shown = Types().Single(t => t.MenuId == type.Id);
            Assert.Equal(new[] { rename.MenuName, "新描述" }, new[] { shown.MenuName, shown.Des });

            Assert.True(Done(new DelMusicTypeHandler().PostWithJWT(type.Id)));
            Assert.DoesNotContain(Types(), t => t.MenuId == type.Id);
        }

        [Fact]
        public void AddMusic_ToFirstTypeOfFreshStart_IsListedByTypeWithDuration_DeleteRemovesIt()
        {
            // UCMusicListViewModel selects the first type; on a fresh start the types are the settings' music types
            var names = api.Server.Store.Settings.MusicTypes;
            // The first names in the type list match the settings' music types in the same order.
            Assert.Equal(names, Types().Select(t => t.MenuName).Take(names.Count));
            var type = Types().First();
            var data = new byte[] { 7, 8, 9 };
            // TotalSecond 125 is 2 minutes 5 seconds, which the list shows as "02:05".
            var music = new AddMusicModel { MusicId = Guid.NewGuid().ToString(), MusicName = Unique("小星星"), MusicPath = Upload(ConfigBase.SoftConfigInfo.PathMusic, data, ".dat"), MusicSize = data.Length, TotalSecond = 125, SchoolId = ConfigBase.SchoolId, MusicType = type.MenuId };

            Assert.True(Done(new AddMusicHandler().PostWithJWT(music)));

            // The count is taken for this one type with an empty search, so it expects only the
            // music added above.
            Assert.Equal(1, Convert.ToInt32(new GetMusicListNumberHandler(type.MenuId, ConfigBase.SchoolId, string.Empty).GetWithJWT().Data));
            var listed = Data<List<MusicModel>>(new GetMusicListHandler(type.MenuId, ConfigBase.SchoolId, string.Empty, 1, 20).GetWithJWT()).Single();
            Assert.Equal(music.MusicName, listed.MusicName);
            Assert.Equal("02:05", listed.TotalTime);
            Assert.Equal(data, new WebClient().DownloadData(listed.MusicPath));

            Assert.True(Done(new DelMusicHandler().PostWithJWT(music.MusicId)));
            Assert.Equal(0, Convert.ToInt32(new GetMusicListNumberHandler(type.MenuId, ConfigBase.SchoolId, string.Empty).GetWithJWT().Data));
        }
        #endregion
    }
}
