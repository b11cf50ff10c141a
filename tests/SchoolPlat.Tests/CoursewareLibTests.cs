using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.Courseware;
using Newtonsoft.Json.Linq;
using SchoolApi.Routes;
using Xunit;
using static SchoolPlat.Tests.ApiFixture;

namespace SchoolPlat.Tests
{
    /// <summary>
    /// CoursewareLib: the school's courseware library (幼儿园课件库), its editor, detail and series screens, driven
    /// through the handlers their view models call, with the arguments they pass, against stubs/SchoolApi.
    /// </summary>
    [Collection("Api")]
    public class CoursewareLibTests
    {
        private readonly ApiFixture api;

        public CoursewareLibTests(ApiFixture api)
        {
            this.api = api;
            api.Login();
            ConfigBase.SchoolId = api.Server.Store.School.Id;
        }

        /// <summary>
        /// UCEditCoursewareViewModel: CoursewareInfoWindow's first series (“无”), grade and subject, then AddCourseware
        /// </summary>
        static AddCoursewareModel AddCourseware(string name, int gradeIndex = 0, string seriesId = null)
        {
            var series = Data<List<DicModel>>(new GetSchoolSeriesListHandler(ConfigBase.SchoolId, true).GetWithJWT());
            var grades = Data<List<DicModel>>(new GetCoursewareGradeHandler(false).GetWithJWT());
            var subjects = Data<List<DicModel>>(new GetCoursewareSubjectHandler(false).GetWithJWT());
            var model = new AddCoursewareModel
            {
                CoursewareId = Guid.NewGuid().ToString(), CoursewareName = name, GradeId = grades[gradeIndex].Id, SubjectId = subjects[0].Id,
                SeriesId = seriesId ?? series[0].Id, TeacherId = ConfigBase.UserId, SchoolId = ConfigBase.SchoolId
            };
            Assert.True(Done(new AddCoursewareHandler().PostWithJWT(model)));
            return model;
        }

        /// <summary>
        /// GetCourseInfo's CourseInfoModel read as JSON: Json.NET can't reflect FileModel (ResFileList) under Mono, whose
        /// Upload(UIElement) needs WPF, so these tests build and read FileModel's JSON fields themselves.
        /// </summary>
        static JObject CourseInfo(string id)
        {
            return Data<JObject>(new GetCourseInfoHandler(id, ConfigBase.SchoolId, ConfigBase.UserId).GetWithJWT());
        }

        /// <summary>
        /// A FileModel of AddResCommand as JSON: its server path, name, type 4 and IsNew 1
        /// </summary>
        static object NewRes(string filePath, string fileName)
        {
            return new { Id = Guid.NewGuid().ToString(), FileName = fileName, FilePath = filePath, FileType = 4, IsNew = 1 };
        }

        /// <summary>
        /// UCSchoolCoursewareListViewModel.LoadCoursewareTotalNum / LoadCoursewareList (page 1..n, pageSize items)
        /// </summary>
        static int Count(string sourceId, string gradeId, string search)
        {
            return Data<int>(new GetSchoolCoursewareNumHandler(ConfigBase.SchoolId, sourceId, string.Empty, gradeId, string.Empty, search).GetWithJWT());
        }

        static List<CoursewareListModel> Page(string sourceId, string gradeId, string search, int page, int pageSize)
        {
            return Data<List<CoursewareListModel>>(new GetSchoolCoursewareHandler(ConfigBase.SchoolId, sourceId, string.Empty, gradeId, string.Empty, search, (page - 1) * pageSize + 1, page * pageSize).GetWithJWT());
        }

        [Fact]
        public void AddCourseware_WithCoverResourceAndTeachCase_IsShownInDetail_AndResourceDownloads()
        {
            string name = Unique("课程");
            var added = AddCourseware(name);

            // UpdateCoverImgCommand's cover, an exercise file (AddResCommand) and a teaching video with its thumbnail
            var bytes = new byte[] { 1, 2, 3, 4 };
            string coverPath = Upload("/ChildPlat/Resource/Courseware/Cover/", bytes, ".jpg");
            string resPath = Upload(ConfigBase.SoftConfigInfo.PathCourseware, bytes, ".pdf");
            var video = new PubFileModel { Id = Guid.NewGuid().ToString(), FileName = "视频", FilePath = ConfigBase.SoftConfigInfo.BaseUrl + ConfigBase.SoftConfigInfo.PathTeachCase + "v.mp4", CoverImg = ConfigBase.SoftConfigInfo.BaseUrl + ConfigBase.SoftConfigInfo.PathTeachCase + "img/v.jpg", IsNew = 1 };

            // ComplateCommand's UpdateCoursewareModel
            var update = new
            {
                CoursewareId = added.CoursewareId, CoursewareName = name, GradeId = added.GradeId, SubjectId = added.SubjectId, SeriesId = added.SeriesId,
                Summary = "简介", TeacherId = ConfigBase.UserId, TeachPlanContent = string.Empty, CoverImg = coverPath,
                ResList = new[] { NewRes(resPath, "习题") }, RemoveResList = new object[0], TeachCaseList = new List<PubFileModel> { video }, RemoveTeachCaseList = new List<PubFileModel>()
            };
            Assert.True(Done(new UpdateCoursewareHandler().PostWithJWT(update)));

            var info = CourseInfo(added.CoursewareId);
            Assert.Equal("简介", (string)info["Intro"]);
            Assert.Equal(1, (int)info["IsPublish"]);
            Assert.Equal(bytes, new WebClient().DownloadData((string)info["CoverImg"]));
            Assert.Equal(video.FilePath, (string)info["VideoList"].Single()["FilePath"]);
            // files already on the server come back with IsNew 0, so DelResCommand keeps them for removal
            var res = info["ResFileList"].Single();
            Assert.Equal(0, (int)res["IsNew"]);

            // DownloadResCommand: status 0 downloads, then opens the saved file
            var model = new FileModel { FilePath = (string)res["FilePath"] };
            string savePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");
            var done = new ManualResetEvent(false);
            model.StartDownload(savePath, () => done.Set());
            Assert.True(done.WaitOne(10000));
            Assert.Equal(2, model.DownloadStatus);
            Assert.Equal(bytes, File.ReadAllBytes(savePath));

            // a file the server no longer has: the download goes back to status 0, so it can be started again
            var missing = new FileModel { FilePath = model.FilePath + ".missing" };
            missing.StartDownload(savePath, () => { });
            Assert.True(SpinWait.SpinUntil(() => missing.DownloadStatus != 1, 10000));
            Assert.Equal(0, missing.DownloadStatus);
        }

        [Fact]
        public void SchoolCoursewareList_FiltersByGrade()
        {
            string key = Unique("筛选");
            AddCourseware(key + "a", 1);
            AddCourseware(key + "b", 2);
            var grades = Data<List<DicModel>>(new GetCoursewareGradeHandler(true).GetWithJWT());

            // the grade filter ("全部" first) and the school's source, page 1 of 20
            Assert.Equal(2, Count(string.Empty, grades[0].Id, key));
            Assert.Equal(1, Count(ConfigBase.SchoolId, grades[2].Id, key));
            var row = Page(ConfigBase.SchoolId, grades[2].Id, key, 1, 20).Single();
            Assert.Equal(key + "a", row.CoursewareName);
            Assert.Equal(grades[2].DicName, row.GradeName);
            Assert.Equal(api.Server.Store.Settings.Account.TeacherName, row.AdderName);
        }

        [Fact]
        public void CopyCourseware_ThenRemoveCopyAndDeleteOriginal()
        {
            var added = AddCourseware(Unique("课程"));
            var copy = new CopyModel { CourseId = added.CoursewareId, AdderId = ConfigBase.UserId, SchoolId = ConfigBase.SchoolId };

            Assert.True(Done(new CopyCoursewareHandler().PostWithJWT(copy)));
            Assert.Equal(1, (int)CourseInfo(added.CoursewareId)["IsCopy"]);

            // the copy is listed under the copied-in source, and its detail offers “移除” (SourceType 1)
            var row = Page("copy", string.Empty, added.CoursewareName, 1, 20).Single();
            var info = CourseInfo(row.Id);
            Assert.Equal(1, (int)info["SourceType"]);
            Assert.Equal(added.CoursewareId, (string)info["OriginalId"]);
            Assert.True(Done(new RemoveCoursewareHandler().PostWithJWT(row.Id)));
            Assert.Equal(1, Count(string.Empty, string.Empty, added.CoursewareName));

            Assert.True(Done(new DelCoursewareHandler().PostWithJWT(added.CoursewareId)));
            Assert.Equal(0, Count(string.Empty, string.Empty, added.CoursewareName));
        }

        [Fact]
        public void Arrange_AddsToCourseTableAndCountsAsUse()
        {
            // a class of its own year, so that no other screen's lists change
            var data = BaseInfo.Of(api.Server.Store);
            var grade = new Grade { Id = Guid.NewGuid().ToString(), YearId = Guid.NewGuid().ToString(), Name = "小班", Level = 2 };
            var schoolClass = new SchoolClass { Id = Guid.NewGuid().ToString(), GradeId = grade.Id, Name = Unique("班") };
            data.Grades.Add(grade);
            data.Classes.Add(schoolClass);
            var added = AddCourseware(Unique("课程"));

            // ArrangeCommand with ArrangeCourseWindow's class, date and 上午
            var model = new AddCourseTableModel
            {
                CourseTableId = Guid.NewGuid().ToString(), CoursewareId = added.CoursewareId, CourseName = added.CoursewareName,
                TeacherId = ConfigBase.UserId, ClassId = schoolClass.Id, CourseDate = DateTime.Today, Nood = E_Nood.上午
            };
            Assert.True(Done(new AddCourseTableHandler().PostWithJWT(model)));

            Assert.Equal(1, (int)CourseInfo(added.CoursewareId)["UseNum"]);
        }

        [Fact]
        public void SeriesList_AddRenameDisableEnable()
        {
            // AddSeriesCommand
            string name = Unique("系列");
            var add = new AddSeriesModel { SchoolId = ConfigBase.SchoolId, SeriesDec = "说明", SeriesId = Guid.NewGuid().ToString(), SeriesName = name, TeacherId = ConfigBase.UserId };
            int count = Data<int>(new GetSeriesCountHandler(ConfigBase.SchoolId).GetWithJWT());
            Assert.True(Done(new AddSeriesHandler().PostWithJWT(add)));
            Assert.Equal(count + 1, Data<int>(new GetSeriesCountHandler(ConfigBase.SchoolId).GetWithJWT()));

            // UpdateCommand
            add.SeriesName = Unique("改名");
            Assert.True(Done(new UpdateSeriesHandler().PostWithJWT(add)));
            var row = Data<List<SerieslistModel>>(new GetSeriesListHandler(ConfigBase.SchoolId, 1, 20).GetWithJWT()).First();
            Assert.Equal(add.SeriesName, row.SeriesName);
            Assert.Equal(1, row.IsActive);

            // DisableCommand: no longer offered to new courseware; EnableCommand: offered again
            Assert.True(Done(new DelSeriesHandler().PostWithJWT(new PubDelModel { Id = add.SeriesId, UserId = ConfigBase.UserId })));
            Assert.DoesNotContain(Data<List<DicModel>>(new GetSchoolSeriesListHandler(ConfigBase.SchoolId, true).GetWithJWT()), s => s.Id == add.SeriesId);
            Assert.True(Done(new ResumeSeriesHandler().PostWithJWT(add.SeriesId)));
            Assert.Contains(Data<List<DicModel>>(new GetSchoolSeriesListHandler(ConfigBase.SchoolId, true).GetWithJWT()), s => s.Id == add.SeriesId);

            // a courseware in the series makes it a filter of the school's list
            AddCourseware(Unique("课程"), 0, add.SeriesId);
            Assert.Contains(Data<List<DicModel>>(new GetSchoolSeriesHandler(ConfigBase.SchoolId, ConfigBase.SchoolId).GetWithJWT()), s => s.Id == add.SeriesId);
            Assert.Equal(1, Data<int>(new GetSchoolCoursewareNumHandler(ConfigBase.SchoolId, string.Empty, add.SeriesId, string.Empty, string.Empty, string.Empty).GetWithJWT()));
        }
    }
}
