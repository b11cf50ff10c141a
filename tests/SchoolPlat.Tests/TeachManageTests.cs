using System;
using System.Linq;
using IxroVo.CoreLibrary.CoreBase;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SchoolPlat.Tests
{
    /// <summary>
    /// 014 TeachManage: duty items and teaching themes, driven through the handlers their view models call, with the
    /// arguments they pass, against stubs/SchoolApi. Models are posted as plain objects (the module's models are MVVM Light types).
    /// </summary>
    [Collection("Api")]
    public class TeachManageTests
    {
        readonly ApiFixture api;

        public TeachManageTests(ApiFixture api)
        {
            this.api = api;
            api.Login();
            ConfigBase.SchoolId = api.Server.Store.School.Id;
        }

        static JToken Data(HttpResponseModel result)
        {
            Assert.Equal(1, result.ResponseStatus);
            return JToken.Parse(result.Data.ToString());
        }

        /// <summary>
        /// What the view models test: ResponseStatus 1 and Convert.ToBoolean(Data)
        /// </summary>
        static bool Ok(HttpResponseModel result)
        {
            return result != null && result.ResponseStatus == 1 && Convert.ToBoolean(result.Data);
        }

        static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 6);
        }

        /// <summary>
        /// UCDutyItemViewModel: defaults when the school has none, add, edit through AddDutyItem with the same Id, a
        /// second item of the same name refused, delete.
        /// </summary>
        [Fact]
        public void DutyItems_AddEditDelete()
        {
            if (!Data(new GetDutyItemListHandler(ConfigBase.SchoolId).GetWithJWT()).Any())
            {
                Assert.NotEmpty(Data(new UseDefaultDutyItemHandler().PostWithJWT(ConfigBase.SchoolId)));
            }
            string id = Guid.NewGuid().ToString(), name = Unique("擦窗");
            var item = new { Id = id, ItemName = name, GradeLevels = "1,2", GradeNames = "小班,中班", Intro = "", SchoolId = ConfigBase.SchoolId };
            Assert.True(Ok(new AddDutyItemHandler().PostWithJWT(item)));
            Assert.False(Ok(new AddDutyItemHandler().PostWithJWT(new { Id = Guid.NewGuid().ToString(), ItemName = name, SchoolId = ConfigBase.SchoolId })));
            Assert.True(Ok(new AddDutyItemHandler().PostWithJWT(new { Id = id, ItemName = name, GradeLevels = "3", GradeNames = "大班", Intro = "改", SchoolId = ConfigBase.SchoolId })));

            var list = Data(new GetDutyItemListHandler(ConfigBase.SchoolId).GetWithJWT());
            var shown = list.Single(x => (string)x["Id"] == id);
            Assert.Equal("大班", (string)shown["GradeNames"]);
            Assert.Equal(1, list.Count(x => (string)x["ItemName"] == name));

            Assert.True(Ok(new DelDutyItemHandler().PostWithJWT(id)));
            Assert.DoesNotContain(Data(new GetDutyItemListHandler(ConfigBase.SchoolId).GetWithJWT()), x => (string)x["Id"] == id);
        }

        /// <summary>
        /// UCEditTheme / UCThemeList / UCThemeDetail: a theme for grade level 1 is listed under that level and "全部" but not
        /// under level 2, pages count the whole match, the detail counts views, an edit keeps it, delete removes it.
        /// </summary>
        [Fact]
        public void Themes_AddFilterPageEditDelete()
        {
            string key = Unique("主题"), id = Guid.NewGuid().ToString();
            Func<string, object> theme = n => new { ThemeId = id, ThemeName = n, ThemeContent = "<p>内容</p>", AdderId = ConfigBase.UserId, UseToGradeLevels = new[] { "1" }, FileList = new object[0], IsPublish = 1, SchoolId = ConfigBase.SchoolId };
            Assert.True(Ok(new AddTeachThemeHandler().PostWithJWT(theme(key + "A"))));
            Assert.False(Ok(new AddTeachThemeHandler().PostWithJWT(theme(key + "A"))));
            var other = new { ThemeId = Guid.NewGuid().ToString(), ThemeName = key + "B", ThemeContent = "", AdderId = ConfigBase.UserId, UseToGradeLevels = new[] { "2" }, IsPublish = 1, SchoolId = ConfigBase.SchoolId };
            Assert.True(Ok(new AddTeachThemeHandler().PostWithJWT(other)));

            var level1 = Data(new GetTeachThemeListHandler(ConfigBase.SchoolId, ConfigBase.UserId, "1", key, 1, 20).GetWithJWT());
            Assert.Equal(1, (int)level1["TotalCount"]);
            Assert.Equal(key + "A", (string)level1["ThemeList"][0]["ThemeName"]);
            var page2 = Data(new GetTeachThemeListHandler(ConfigBase.SchoolId, ConfigBase.UserId, "", key, 2, 2).GetWithJWT());
            Assert.Equal(2, (int)page2["TotalCount"]);
            Assert.Single(page2["ThemeList"]);

            Data(new GetTeachThemeInfoHandler(ConfigBase.SchoolId, ConfigBase.UserId, id).GetWithJWT());
            Assert.Equal(2, (int)Data(new GetTeachThemeInfoHandler(ConfigBase.SchoolId, ConfigBase.UserId, id).GetWithJWT())["ViewCount"]);

            Assert.True(Ok(new UpdateTeachThemeHandler().PostWithJWT(theme(key + "C"))));
            Assert.Equal(key + "C", (string)Data(new GetThemeDetailForUpdateHandler(id).GetWithJWT())["ThemeName"]);

            Assert.True(Ok(new DelTeachThemeHandler().PostWithJWT(new { Id = id, UserId = ConfigBase.UserId })));
            Assert.Equal(1, (int)Data(new GetTeachThemeListHandler(ConfigBase.SchoolId, ConfigBase.UserId, "", key, 1, 20).GetWithJWT())["TotalCount"]);
        }

        static string AddField(string name, int gradeLevel)
        {
            string id = Guid.NewGuid().ToString();
            Assert.True(Ok(new AddAppraiseFieldHandler().PostWithJWT(new { Id = id, FieldName = name, Intro = "", IsActive = 1, OrderNum = 1, SchoolId = ConfigBase.SchoolId, GradeLevel = gradeLevel })));
            return id;
        }

        static string AddItem(string fieldId, string name, params string[] levels)
        {
            string id = Guid.NewGuid().ToString();
            var target = Data(new GetGuideTargetListForSelectHandler().GetWithJWT())[0]["TaregetList"][0];
            Assert.True(Ok(new AddAppraiseHandler().PostWithJWT(new { Id = id, FieldId = fieldId, AppraiseName = name, AdderId = ConfigBase.UserId, OrderNum = 1,
                LevelList = levels.Select((n, i) => new { Level = i + 1, LevelName = n }), GuideTargetList = new[] { target } })));
            return id;
        }

        /// <summary>
        /// AddFieldWindow / UCEvaluationListViewModel's field commands for grade level 3 (a second field of the same name
        /// refused) and its item commands with EditLevelWindow's levels (blank rows dropped, one level deleted, one added).
        /// </summary>
        [Fact]
        public void EvaluationList_FieldsAndLevels()
        {
            Func<JToken> fields = () => Data(new GetAppraiseFieldListHandler(ConfigBase.SchoolId, "3").GetWithJWT());
            string name = Unique("领域"), a = AddField(name, 3), b = AddField(name + "B", 3);
            Assert.False(Ok(new AddAppraiseFieldHandler().PostWithJWT(new { Id = Guid.NewGuid().ToString(), FieldName = name, SchoolId = ConfigBase.SchoolId, GradeLevel = 3 })));
            Assert.True(Ok(new UpdateAppraiseFieldHandler().PostWithJWT(new { Id = a, FieldName = name + "A", Intro = "改" })));
            new UpdateAppraiseFieldOrderHandler().PostWithJWT(new { Id = b, DicName = a });
            Assert.Equal(new[] { name + "B", name + "A" }, fields().Where(f => ((string)f["FieldName"]).StartsWith(name)).Select(f => (string)f["FieldName"]));

            Assert.Equal(4, Data(new GetAppraiseForUpdateHandler(null).GetWithJWT())["LevelList"].Count(l => (string)l["LevelName"] == ""));
            string i1 = AddItem(a, "倾听", "好", "一般"), i2 = AddItem(a, "表达", "好");
            var edit = Data(new GetAppraiseForUpdateHandler(i1).GetWithJWT());
            Assert.Equal(new[] { "好", "一般", "", "" }, edit["LevelList"].Select(l => (string)l["LevelName"]));
            var kept = edit["LevelList"][0];
            kept["LevelName"] = "很好";
            Assert.True(Ok(new UpdateAppraiseHandler().PostWithJWT(new { Id = i1, AppraiseName = "认真倾听", LevelList = new object[] { kept, new { Level = 3, LevelName = "需努力" } } })));
            new UpdateAppraiseOrderHandler().PostWithJWT(new { Id = i2, DicName = i1 });
            var items = Data(new GetAppraiseListHandler(a).GetWithJWT());
            Assert.Equal(new[] { i2, i1 }, items.Select(i => (string)i["Id"]));
            Assert.Equal(new[] { "很好", "需努力" }, items[1]["LevelList"].Select(l => (string)l["LevelName"]));
            Assert.Equal((string)kept["Id"], (string)items[1]["LevelList"][0]["Id"]);

            // a field with items is only made inactive, then restored; an empty one is deleted
            Assert.Equal(2, Convert.ToInt32(new GetAppraiseCountHandler(a).GetWithJWT().Data));
            Assert.True(Ok(new DelAppraiseFieldHandler().PostWithJWT(a)));
            Assert.Equal(0, (int)fields().Single(f => (string)f["Id"] == a)["IsActive"]);
            Assert.True(Ok(new UpdateFieldStatusHandler().PostWithJWT(a)));
            Assert.Equal(1, (int)fields().Single(f => (string)f["Id"] == a)["IsActive"]);
            Assert.True(Ok(new DelAppraiseFieldHandler().PostWithJWT(b)));
            Assert.DoesNotContain(fields(), f => (string)f["Id"] == b);
            Assert.True(Ok(new DelAppraiseHandler().PostWithJWT(i2)));
            Assert.Equal(new[] { i1 }, Data(new GetAppraiseListHandler(a).GetWithJWT()).Select(i => (string)i["Id"]));
        }

        /// <summary>
        /// UCAppraiseStatisticsViewModel.LoadAppraiseStatistics: results of a grade level-4 class in another year, counted per
        /// level and day within the dates, for all classes ("全部", classId "") and for one; an item with results can't be deleted.
        /// </summary>
        [Fact]
        public void AppraiseStatistics_CountsByLevelAndDay()
        {
            var info = SchoolApi.Routes.BaseInfo.Of(api.Server.Store);
            var year = new SchoolApi.Routes.SchoolYear { Id = Guid.NewGuid().ToString(), Name = "评价学年", StartDate = DateTime.Today.AddYears(-1), EndDate = DateTime.Today };
            var grade = new SchoolApi.Routes.Grade { Id = Guid.NewGuid().ToString(), YearId = year.Id, Name = "评价年级", Level = 4 };
            var ca = new SchoolApi.Routes.SchoolClass { Id = Guid.NewGuid().ToString(), GradeId = grade.Id, Name = "一班", OrderNum = 1 };
            var cb = new SchoolApi.Routes.SchoolClass { Id = Guid.NewGuid().ToString(), GradeId = grade.Id, Name = "二班", OrderNum = 2 };
            info.Years.Add(year);
            info.Grades.Add(grade);
            info.Classes.Add(ca);
            info.Classes.Add(cb);

            string field = AddField(Unique("统计"), 4), item = AddItem(field, "动手", "好", "差");
            var levels = Data(new GetAppraiseListHandler(field).GetWithJWT())[0]["LevelList"].Select(l => (string)l["Id"]).ToArray();
            DateTime day1 = DateTime.Today.AddDays(-3), day2 = DateTime.Today.AddDays(-1);
            var results = SchoolApi.Routes.TeachAppraiseRoutes.Of(api.Server.Store).Results;
            Action<SchoolApi.Routes.SchoolClass, string, DateTime> add = (c, level, day) => results.Add(new SchoolApi.Routes.TeachAppraiseRoutes.AppraiseResult
                { Id = Guid.NewGuid().ToString(), StudentId = Guid.NewGuid().ToString(), ClassId = c.Id, ItemId = item, LevelId = level, AppraiseDate = day });
            add(ca, levels[0], day1); add(ca, levels[0], day1); add(ca, levels[1], day1); add(ca, levels[0], day2);
            add(cb, levels[0], day1); add(ca, levels[1], DateTime.Today.AddMonths(-2));

            Func<string, JToken> stat = classId => Data(new GetAppraiseStatisticsListHandler(year.Id, ConfigBase.SchoolId, 4, classId, DateTime.Today.AddMonths(-1), DateTime.Today).GetWithJWT())
                .Single(f => (string)f["FieldId"] == field)["ItemList"].Single()["LevelList"];
            var all = stat("");
            Assert.Equal(new[] { "好 3", "差 1", "好 1" }, all.Select(l => (string)l["LevelName"] + " " + (int)l["AppraiseCount"]));
            Assert.Equal(day2, (DateTime)all[2]["AppraiseDate"]);
            Assert.Equal(2, (int)stat(ca.Id).First(l => (string)l["LevelId"] == levels[0])["AppraiseCount"]);

            Assert.False(Ok(new DelAppraiseHandler().PostWithJWT(item)));
            Assert.Equal(6, (int)Data(new GetAppraiseListHandler(field).GetWithJWT())[0]["UseTimes"]);
        }
    }
}
