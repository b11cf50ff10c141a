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
        public TeachManageTests(ApiFixture api)
        {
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
    }
}
