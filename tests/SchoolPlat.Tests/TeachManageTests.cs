/*
 * Drives the teaching-management features, from duty items and themes to week plans and
 * statistics, through the request handlers, posting anonymous objects shaped like the models and
 * reading answers as JToken. Most records are created through the API and checked by listing or
 * fetching them again. Data the desktop client cannot create, such as a teacher's class week,
 * records, appraisals and articles, is written straight into the SchoolApi.Routes lists. Every
 * test shares one server store, so names come from Unique and ids from fresh GUIDs. The week-plan
 * tests each take a different grade level (1 to 4) so that their grade weeks for the same first
 * week do not overlap.
 */
using System;
using System.Linq;
using IxroVo.CoreLibrary.CoreBase;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.Comment;
using Newtonsoft.Json.Linq;
using Xunit;
using static SchoolPlat.Tests.ApiFixture;

namespace SchoolPlat.Tests
{
    /// <summary>
    /// TeachManage: duty items, themes, appraisal, weekly plans, comments and statistics, driven through the handlers
    /// their view models call, with the arguments they pass, against stubs/SchoolApi. Models are posted as plain objects
    /// (the module's models are MVVM Light types).
    /// </summary>
    [Collection("Api")]
    public class TeachManageTests
    {
        readonly ApiFixture api;

        public TeachManageTests(ApiFixture api)
        {
            this.api = api;
            // Runs for every test, before any handler call.
            api.Login();
            ConfigBase.SchoolId = api.Server.Store.School.Id;
        }

        /// <summary>
        /// UCDutyItemViewModel: defaults when the school has none, add, edit through AddDutyItem with the same Id, delete.
        /// </summary>
        [Fact]
        public void DutyItems_AddEditDelete()
        {
            // Defaults are requested only when the school has no duty items, as the screen does.
            // Whether they already exist depends on tests run earlier against the same store.
            if (!Data<JToken>(new GetDutyItemListHandler(ConfigBase.SchoolId).GetWithJWT()).Any())
            {
                Assert.NotEmpty(Data<JToken>(new UseDefaultDutyItemHandler().PostWithJWT(ConfigBase.SchoolId)));
            }
            string id = Guid.NewGuid().ToString(), name = Unique("擦窗");
            var item = new { Id = id, ItemName = name, GradeLevels = "1,2", GradeNames = "小班,中班", Intro = "", SchoolId = ConfigBase.SchoolId };
            Assert.True(Done(new AddDutyItemHandler().PostWithJWT(item)));
            // Posting the same Id again acts as an edit, which is why the list below shows
            // GradeNames "大班" for it.
            Assert.True(Done(new AddDutyItemHandler().PostWithJWT(new { Id = id, ItemName = name, GradeLevels = "3", GradeNames = "大班", Intro = "改", SchoolId = ConfigBase.SchoolId })));

            Assert.Equal("大班", (string)Data<JToken>(new GetDutyItemListHandler(ConfigBase.SchoolId).GetWithJWT()).Single(x => (string)x["Id"] == id)["GradeNames"]);

            Assert.True(Done(new DelDutyItemHandler().PostWithJWT(id)));
            // After deletion the id no longer appears at all.
            Assert.DoesNotContain(Data<JToken>(new GetDutyItemListHandler(ConfigBase.SchoolId).GetWithJWT()), x => (string)x["Id"] == id);
        }

        /// <summary>
        /// UCEditTheme / UCThemeList / UCThemeDetail: a theme for grade level 1 is listed under that level (the level-2 one
        /// is not), the detail shows it, an edit keeps it, delete removes it.
        /// </summary>
        [Fact]
        public void Themes_AddFilterEditDelete()
        {
            // Both themes share the unique key prefix, so the keyword searches below see only
            // these two.
            string key = Unique("主题"), id = Guid.NewGuid().ToString();
            // Every call builds the theme with the same ThemeId, so the later post named key + "C"
            // updates this record instead of adding another.
            Func<string, object> theme = n => new { ThemeId = id, ThemeName = n, ThemeContent = "<p>内容</p>", AdderId = ConfigBase.UserId, UseToGradeLevels = new[] { "1" }, FileList = new object[0], IsPublish = 1, SchoolId = ConfigBase.SchoolId };
            Assert.True(Done(new AddTeachThemeHandler().PostWithJWT(theme(key + "A"))));
            var other = new { ThemeId = Guid.NewGuid().ToString(), ThemeName = key + "B", ThemeContent = "", AdderId = ConfigBase.UserId, UseToGradeLevels = new[] { "2" }, IsPublish = 1, SchoolId = ConfigBase.SchoolId };
            Assert.True(Done(new AddTeachThemeHandler().PostWithJWT(other)));

            // UCThemeListViewModel.LoadThemeList: the grade's Tag, page 1 of 20
            var level1 = Data<JToken>(new GetTeachThemeListHandler(ConfigBase.SchoolId, ConfigBase.UserId, "1", key, 1, 20).GetWithJWT());
            // Level "1" with the key finds only the A theme. The B theme is for level 2.
            Assert.Equal(1, (int)level1["TotalCount"]);
            Assert.Equal(key + "A", (string)level1["ThemeList"][0]["ThemeName"]);
            Assert.Equal(key + "A", (string)Data<JToken>(new GetTeachThemeInfoHandler(ConfigBase.SchoolId, ConfigBase.UserId, id).GetWithJWT())["ThemeName"]);

            Assert.True(Done(new UpdateTeachThemeHandler().PostWithJWT(theme(key + "C"))));
            Assert.Equal(key + "C", (string)Data<JToken>(new GetThemeDetailForUpdateHandler(id).GetWithJWT())["ThemeName"]);

            Assert.True(Done(new DelTeachThemeHandler().PostWithJWT(new { Id = id, UserId = ConfigBase.UserId })));
            // After A is deleted, searching all levels ("") with the key leaves only B, so
            // TotalCount is 1.
            Assert.Equal(1, (int)Data<JToken>(new GetTeachThemeListHandler(ConfigBase.SchoolId, ConfigBase.UserId, "", key, 1, 20).GetWithJWT())["TotalCount"]);
        }

        /// <summary>
        /// Adds an active field for the given grade level and returns its new id.
        /// </summary>
        static string AddField(string name, int gradeLevel)
        {
            string id = Guid.NewGuid().ToString();
            Assert.True(Done(new AddAppraiseFieldHandler().PostWithJWT(new { Id = id, FieldName = name, Intro = "", IsActive = 1, OrderNum = 1, SchoolId = ConfigBase.SchoolId, GradeLevel = gradeLevel })));
            return id;
        }

        static string AddItem(string fieldId, string name, params string[] levels)
        {
            string id = Guid.NewGuid().ToString();
            // The first target of the first group in the guide target list is attached to every
            // item.
            var target = Data<JToken>(new GetGuideTargetListForSelectHandler().GetWithJWT())[0]["TaregetList"][0];
            Assert.True(Done(new AddAppraiseHandler().PostWithJWT(new { Id = id, FieldId = fieldId, AppraiseName = name, AdderId = ConfigBase.UserId, OrderNum = 1,
                LevelList = levels.Select((n, i) => new { Level = i + 1, LevelName = n }), GuideTargetList = new[] { target } })));
            return id;
        }

        /// <summary>
        /// AddFieldWindow / UCEvaluationListViewModel's field commands for grade level 3 (add, edit, move up) and its item
        /// commands with EditLevelWindow's levels (one renamed, one added); a field with items (GetAppraiseCount) is
        /// made inactive by DelAppraiseField, then restored; an item is deleted.
        /// </summary>
        [Fact]
        public void EvaluationList_FieldsAndLevels()
        {
            // Re-reads the level-3 field list on every call, so each assertion sees the current
            // state.
            Func<JToken> fields = () => Data<JToken>(new GetAppraiseFieldListHandler(ConfigBase.SchoolId, "3").GetWithJWT());
            string name = Unique("领域"), a = AddField(name, 3), b = AddField(name + "B", 3);
            Assert.True(Done(new UpdateAppraiseFieldHandler().PostWithJWT(new { Id = a, FieldName = name + "A", Intro = "改" })));
            // Posting b with DicName a moves b ahead of a. The answer is not checked here; the
            // order assertion below checks it.
            new UpdateAppraiseFieldOrderHandler().PostWithJWT(new { Id = b, DicName = a });
            // Filtered by the unique prefix, because the level-3 list can hold fields from other
            // tests.
            Assert.Equal(new[] { name + "B", name + "A" }, fields().Where(f => ((string)f["FieldName"]).StartsWith(name)).Select(f => (string)f["FieldName"]));

            string i1 = AddItem(a, "倾听", "好", "一般"), i2 = AddItem(a, "表达", "好");
            var kept = Data<JToken>(new GetAppraiseForUpdateHandler(i1).GetWithJWT())["LevelList"][0];
            kept["LevelName"] = "很好";
            // i1 had 好 (1) and 一般 (2). The update keeps level 1 renamed to 很好, adds level 3 需努力
            // and leaves out 一般, so the item's levels become 很好, 需努力.
            Assert.True(Done(new UpdateAppraiseHandler().PostWithJWT(new { Id = i1, AppraiseName = "认真倾听", LevelList = new object[] { kept, new { Level = 3, LevelName = "需努力" } } })));
            new UpdateAppraiseOrderHandler().PostWithJWT(new { Id = i2, DicName = i1 });
            var items = Data<JToken>(new GetAppraiseListHandler(a).GetWithJWT());
            // After the order post, i2 comes before i1, so i1 is items[1].
            Assert.Equal(new[] { i2, i1 }, items.Select(i => (string)i["Id"]));
            Assert.Equal(new[] { "很好", "需努力" }, items[1]["LevelList"].Select(l => (string)l["LevelName"]));

            // Field a has two items. With items present, DelAppraiseField deactivates the field
            // rather than removing it.
            Assert.Equal(2, Convert.ToInt32(new GetAppraiseCountHandler(a).GetWithJWT().Data));
            Assert.True(Done(new DelAppraiseFieldHandler().PostWithJWT(a)));
            // The field is still listed but with IsActive 0. UpdateFieldStatus then sets it back
            // to 1.
            Assert.Equal(0, (int)fields().Single(f => (string)f["Id"] == a)["IsActive"]);
            Assert.True(Done(new UpdateFieldStatusHandler().PostWithJWT(a)));
            Assert.Equal(1, (int)fields().Single(f => (string)f["Id"] == a)["IsActive"]);
            Assert.True(Done(new DelAppraiseHandler().PostWithJWT(i2)));
            Assert.Equal(new[] { i1 }, Data<JToken>(new GetAppraiseListHandler(a).GetWithJWT()).Select(i => (string)i["Id"]));
        }

        /// <summary>
        /// UCAppraiseStatisticsViewModel.LoadAppraiseStatistics: results of a grade level-4 class in another year, counted per
        /// level and day within the dates, for all classes ("全部", classId "").
        /// </summary>
        [Fact]
        public void AppraiseStatistics_CountsByLevelAndDay()
        {
            // Builds a separate year running from a year ago to today, with a level-4 grade and
            // two classes, so the counts include only this test's records.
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
            // The ids of the item's levels in level order: 好, then 差.
            var levels = Data<JToken>(new GetAppraiseListHandler(field).GetWithJWT())[0]["LevelList"].Select(l => (string)l["Id"]).ToArray();
            DateTime day1 = DateTime.Today.AddDays(-3), day2 = DateTime.Today.AddDays(-1);
            var plan = SchoolApi.Routes.TeachPlanData.Of(api.Server.Store);
            // Each call stores a record for the class on the given day and one appraisal of the
            // item whose Id carries the chosen level's id.
            Action<SchoolApi.Routes.SchoolClass, string, DateTime> add = (c, level, day) =>
            {
                var record = new SchoolApi.Routes.TeachRecord { Id = Guid.NewGuid().ToString(), ClassId = c.Id, AddDate = day };
                plan.Records.Add(record);
                plan.Appraisals.Add(new SchoolApi.Routes.StudentAppraise { RecordId = record.Id, StudentId = Guid.NewGuid().ToString(), AppraiseItemId = item, Id = level });
            };
            // In range (last month to today): day1 has 好 twice in 一班 and once in 二班, plus 差 once.
            // day2 has 好 once. The 差 two months ago falls before the range.
            add(ca, levels[0], day1); add(ca, levels[0], day1); add(ca, levels[1], day1); add(ca, levels[0], day2);
            add(cb, levels[0], day1); add(ca, levels[1], DateTime.Today.AddMonths(-2));

            // classId "" asks for all classes of grade level 4, as "全部" does on the screen.
            var all = Data<JToken>(new GetAppraiseStatisticsListHandler(year.Id, ConfigBase.SchoolId, 4, "", DateTime.Today.AddMonths(-1), DateTime.Today).GetWithJWT())
                .Single(f => (string)f["FieldId"] == field)["ItemList"].Single()["LevelList"];
            // One entry per level and day, summed over both classes: 好 on day1 = 2 + 1 = 3, 差 on
            // day1 = 1, 好 on day2 = 1.
            Assert.Equal(new[] { "好 3", "差 1", "好 1" }, all.Select(l => (string)l["LevelName"] + " " + (int)l["AppraiseCount"]));
            // The third entry is day2's 好.
            Assert.Equal(day2, (DateTime)all[2]["AppraiseDate"]);
        }

        #region 周计划、活动统计、使用统计
        /// <summary>
        /// The current year's grade of the level (added as AddGradeWindow does when missing) as GetTeachPlanGrade lists it for
        /// UCPlanList, with a new class; each test below takes its own level
        /// </summary>
        JToken PlanGrade(int level, out SchoolApi.Routes.SchoolClass c)
        {
            // Looks for the grade whose Tag equals the level as text.
            Func<JToken> find = () => Data<JToken>(new GetTeachPlanGradeHandler(ConfigBase.SchoolId, ConfigBase.UserId).GetWithJWT()).FirstOrDefault(g => (string)g["Tag"] == level.ToString());
            if (find() == null)
            {
                // Adds a grade to the current year only when none has that level. The post's
                // answer is not checked, so find is called again after it.
                new AddGradeHandler().PostWithJWT(new { GradeId = Guid.NewGuid().ToString(), GradeName = Unique("计划") + "班", YearId = api.Server.Store.School.CurrentYearId, GradeLevel = level });
            }
            var grade = find();
            // Each call adds a new class under the grade, so class-level data from one test does
            // not reach another.
            c = new SchoolApi.Routes.SchoolClass { Id = Guid.NewGuid().ToString(), GradeId = (string)grade["Id"], Name = Unique("班"), OrderNum = 9 };
            lock (api.Server.Store)
            {
                SchoolApi.Routes.BaseInfo.Of(api.Server.Store).Classes.Add(c);
            }
            return grade;
        }

        /// <summary>
        /// UCPlanListViewModel.LoadWeekList's first week of the current year
        /// </summary>
        JToken FirstWeek()
        {
            // The first week the list gives for the current year. All week-plan tests use this
            // same week, separated only by grade.
            return Data<JToken>(new GetTeachWeekListForSelectHandler(ConfigBase.SchoolId).GetWithJWT()).First(w => (string)w["YearId"] == api.Server.Store.School.CurrentYearId);
        }

        /// <summary>
        /// UCPlanListViewModel.LoadWeekInfo with the source 本园 (Tag 3) for the grade default (classId "") or a class
        /// </summary>
        JToken WeekInfo(JToken week, string gradeId, string classId)
        {
            // The store is expected to hold exactly one plan source. Its Id and Tag are passed as
            // the screen passes the 本园 source.
            var source = Data<JToken>(new GetTeachPlanSourceHandler(ConfigBase.SchoolId).GetWithJWT()).Single();
            // gradeId is sent only when no class is given. A class view passes the class id and an
            // empty grade id.
            return Data<JToken>(new GetTeachWeekInfoHandler(ConfigBase.SchoolId, classId == "" ? gradeId : "", classId, (string)source["Id"], (string)source["Tag"], (DateTime)week["StartDate"], (DateTime)week["EndDate"]).GetWithJWT());
        }

        /// <summary>
        /// AddWeek (the week not saved yet) then AddWeekActivityType, as AddMorningTypeCommand does; returns the type id
        /// </summary>
        string SaveWeekWithType(JToken week, JToken info, string gradeId, string startTime, params string[] fields)
        {
            // info's Id serves as the week's id even before the week is saved. The week is posted
            // with info's dates and the listed week's name and semester, and with no types.
            Assert.True(Done(new AddTeachWeekHandler().PostWithJWT(new { Id = (string)info["Id"], GradeId = gradeId, StartDate = (DateTime)info["StartDate"], EndDate = (DateTime)info["EndDate"], WeekName = (string)week["WeekName"],
                SemesterId = (string)week["SemesterId"], OrderNum = 0, SchoolId = ConfigBase.SchoolId, ActivityTypeList = new object[0], TeacherId = ConfigBase.UserId })));
            return AddType(info, startTime, fields);
        }

        string AddType(JToken info, string startTime, params string[] fields)
        {
            string id = Guid.NewGuid().ToString();
            // TimePeriod is always posted as 0. The week-plan test expects 1 for a 14:30 start, so
            // the server sets it from StartTime. Each field name is sent as both Id and FieldName.
            Assert.True(Done(new AddWeekActivityTypeHandler().PostWithJWT(new { Id = id, WeekId = (string)info["Id"], TypeName = "集体教学", StartTime = startTime, EndTime = "15:10", IsMerge = 0, TimePeriod = 0,
                FieldList = fields.Select(f => new { Id = f, FieldName = f }).ToArray() })));
            return id;
        }

        /// <summary>
        /// AddActivityCommand on a day cell of the type (ActivityDate = the cell's date)
        /// </summary>
        string AddActivity(JToken info, string gradeId, string typeId, string name, int day, string adderId, string coursewareId = null)
        {
            string id = Guid.NewGuid().ToString();
            // ActivityDate is the week's start date plus day, so day 0 is the week's first day.
            Assert.True(Done(new AddPlanToWeekHandler().PostWithJWT(new { ActivityTypeId = typeId, AdderId = adderId, GradeId = gradeId, IsWholeWeek = false, WeekId = (string)info["Id"], Id = id, Intro = "",
                ActivityName = name, LastModifier = adderId, ActivityDate = ((DateTime)info["StartDate"]).AddDays(day), CoursewareId = coursewareId })));
            return id;
        }

        /// <summary>
        /// UCPlanListViewModel on a grade's unsaved week (Status 0): AddWeek saves it, then a type starting 14:30, an
        /// activity (dragged to another day), a goal and a theme; the week shows them, the type under 下午 (TimePeriod 1), and
        /// UCActivityPlanInfo the activity's type and teacher.
        /// </summary>
        [Fact]
        public void WeekPlan_AddTypeActivityGoalTheme()
        {
            SchoolApi.Routes.SchoolClass c;
            string gradeId = (string)PlanGrade(1, out c)["Id"];
            var week = FirstWeek();
            var info = WeekInfo(week, gradeId, "");
            // The grade's week for this grade and week has not been saved yet, so Status reads 0.
            Assert.Equal(0, (int)info["Status"]);
            string typeId = SaveWeekWithType(week, info, gradeId, "14:30", "语言");
            string activityId = AddActivity(info, gradeId, typeId, "认识秋天", 0, ConfigBase.UserId);
            Assert.True(Done(new AddWeekGoalHandler().PostWithJWT(new { Id = Guid.NewGuid().ToString(), Name = "目标一", Intro = "能说出", ObjectId = (string)info["Id"], OrderNum = 1 })));
            string themeId = Guid.NewGuid().ToString(), themeName = Unique("秋天");
            Assert.True(Done(new AddTeachThemeHandler().PostWithJWT(new { ThemeId = themeId, ThemeName = themeName, ThemeContent = "", AdderId = ConfigBase.UserId, UseToGradeLevels = new[] { "1" }, IsPublish = 1, SchoolId = ConfigBase.SchoolId })));
            Assert.True(Done(new SetWeekThemeHandler().PostWithJWT(new { WeekId = (string)info["Id"], ThemeId = themeId })));
            DateTime wednesday = ((DateTime)info["StartDate"]).AddDays(2);
            // Moves the activity from the first day (day 0) to the third (start + 2 days), keeping
            // its type.
            Assert.True(Done(new UpdateActivityTimeHandler().PostWithJWT(new { Id = activityId, ActivityTypeId = typeId, ActivityDate = wednesday, IsWholeWeek = false })));

            var shown = WeekInfo(week, gradeId, "");
            Assert.Equal(3, (int)shown["Status"]);
            Assert.Equal(themeName, (string)shown["ThemeName"]);
            Assert.Equal("目标一", (string)shown["GoalList"].Single()["Name"]);
            // A type starting at 14:30 is listed with TimePeriod 1 (下午).
            Assert.Equal(1, (int)shown["ActivityTypeList"].Single()["TimePeriod"]);
            Assert.Equal(typeId, (string)shown["ActivityList"].Single()["TypeId"]);
            Assert.Equal(wednesday, (DateTime)Data<JToken>(new GetActivityListHandler((string)info["Id"]).GetWithJWT()).Single()["ActivityDate"]);
            var detail = Data<JToken>(new GetWeekActivityInfoHandler(activityId, ConfigBase.SchoolId, ConfigBase.UserId).GetWithJWT());
            Assert.Equal("集体教学", (string)detail["ActivityTypeName"]);
            // TeacherName comes from the account of the user who added the activity.
            Assert.Equal(api.Server.Store.FindAccount(ConfigBase.UserId).TeacherName, (string)detail["TeacherName"]);
        }

        /// <summary>
        /// A class's week as its teacher makes it in the app (Status 2; an activity with a teaching note and a record that
        /// appraises one child): the class view offers 审阅, then 引用, which replaces the
        /// grade's week; UCActivityPlanInfo scores the note once and lists the record, UCStudentAppraiseList the class's child.
        /// </summary>
        [Fact]
        public void WeekPlan_VerifyUseClassWeekAndScoreNote()
        {
            SchoolApi.Routes.SchoolClass c;
            string gradeId = (string)PlanGrade(2, out c)["Id"];
            var week = FirstWeek();
            var gradeInfo = WeekInfo(week, gradeId, "");
            // The grade's own week is saved first, with one type and one activity, 年级活动, on day 1.
            // This gives 引用 something to replace.
            AddActivity(gradeInfo, gradeId, SaveWeekWithType(week, gradeInfo, gradeId, "09:00"), "年级活动", 1, ConfigBase.UserId);

            string weekId = Guid.NewGuid().ToString(), typeId = Guid.NewGuid().ToString(), activityId = Guid.NewGuid().ToString(), noteId = Guid.NewGuid().ToString(), recordId = Guid.NewGuid().ToString();
            var student = new SchoolApi.Routes.Student { Id = Guid.NewGuid().ToString(), Name = "小明" };
            lock (api.Server.Store)
            {
                var baseInfo = SchoolApi.Routes.BaseInfo.Of(api.Server.Store);
                baseInfo.Students.Add(student);
                baseInfo.StudentClasses.Add(new SchoolApi.Routes.StudentClass { Id = Guid.NewGuid().ToString(), StudentId = student.Id, ClassId = c.Id, StudentNo = 1, StartDate = DateTime.Today });
                var data = SchoolApi.Routes.TeachPlanData.Of(api.Server.Store);
                // The class week is written straight into the store with Status 2, the listed
                // week's dates and this class's id, standing for a week made by the teacher in the
                // app.
                data.Weeks.Add(new SchoolApi.Routes.TeachWeek { Id = weekId, GradeId = gradeId, ClassId = c.Id, StartDate = (DateTime)week["StartDate"], EndDate = (DateTime)week["EndDate"], Status = 2 });
                data.Types.Add(new SchoolApi.Routes.WeekType { Id = typeId, WeekId = weekId, TypeName = "区域活动", StartTime = "10:00", EndTime = "10:40" });
                data.Activities.Add(new SchoolApi.Routes.WeekActivity { Id = activityId, WeekId = weekId, ActivityTypeId = typeId, ActivityName = "班级活动", GradeId = gradeId, AdderId = ConfigBase.UserId, ActivityDate = (DateTime)week["StartDate"], AddDate = DateTime.Now });
                data.Notes.Add(new SchoolApi.Routes.TeachNote { Id = noteId, WeekActivityId = activityId, TeacherId = ConfigBase.UserId, Content = "反思" });
                data.Records.Add(new SchoolApi.Routes.TeachRecord { Id = recordId, WeekActivityId = activityId, ClassId = c.Id, SenderId = ConfigBase.UserId, Note = "记录", AddDate = DateTime.Now });
                data.Appraisals.Add(new SchoolApi.Routes.StudentAppraise { RecordId = recordId, StudentId = student.Id, Id = Guid.NewGuid().ToString(), Level = 1, LevelName = "好" });
            }

            var classInfo = WeekInfo(week, gradeId, c.Id);
            Assert.Equal(2, (int)classInfo["Status"]);
            // The class view reports GradeClassWeekStatus 1 for this week.
            Assert.Equal(1, (int)classInfo["GradeClassWeekStatus"]);
            Assert.True(Done(new VerifyWeekPlanHandler().PostWithJWT(new { ClassId = c.Id, VerifierId = ConfigBase.UserId, WeekPlanId = weekId })));
            // After 审阅 the class week reads Status 3.
            Assert.Equal(3, (int)WeekInfo(week, gradeId, c.Id)["Status"]);
            Assert.True(Done(new UseWeekPlanToGradeHandler().PostWithJWT(new { GradeId = gradeId, EndDate = (DateTime)classInfo["EndDate"], StartDate = (DateTime)classInfo["StartDate"], TeacherId = ConfigBase.UserId, SchoolId = ConfigBase.SchoolId, WeekId = weekId })));
            var used = WeekInfo(week, gradeId, "");
            // After 引用 the grade's week holds only the class week's activity and type; 年级活动 and
            // its type are gone.
            Assert.Equal("班级活动", (string)used["ActivityList"].Single()["ActivityName"]);
            Assert.Equal("区域活动", (string)used["ActivityTypeList"].Single()["TypeName"]);

            var score = new { Id = Guid.NewGuid().ToString(), ObjectId = noteId, CommentContent = "很好", AdderId = ConfigBase.UserId, CommentImage = "", Score = 4 };
            // Scores the teaching note itself (ObjectId = noteId) with 4.
            Assert.True(Done(new AddTeachNoteScoreHandler().PostWithJWT(score)));
            var detail = Data<JToken>(new GetWeekActivityInfoHandler(activityId, ConfigBase.SchoolId, ConfigBase.UserId).GetWithJWT());
            Assert.True((bool)detail["IsVerify"]);
            Assert.Equal(4, (int)detail["NoteScore"]);
            // Page 1 of size 21 holds the single record. Exactly one child is appraised in it.
            Assert.Equal(1, (int)Data<JToken>(new GetActivityRecordListHandler(activityId, ConfigBase.UserId, 1, 21).GetWithJWT()).Single()["AppraiseStudentNum"]);
            // For the record and class, the child's appraisal carries level 好.
            Assert.Equal("好", (string)Data<JToken>(new GetAppraiseStudentListHandler(recordId, c.Id).GetWithJWT()).Single()["LevelList"].Single()["LevelName"]);
        }

        /// <summary>
        /// UCActivityPlanInfo's UCCommentList (PublishCommentCommand, then LoadCommentList: the whole list, not paged); its
        /// reply and delete send what the notices' comment list sends (SchoolDynamicTests).
        /// </summary>
        [Fact]
        public void ActivityComments_PublishedIsListed()
        {
            // No activity is stored under this id, so the comment is listed through its ObjectId
            // alone.
            string activityId = Guid.NewGuid().ToString();
            // Empty ParentId and ReplyId post a top-level comment rather than a reply.
            var post = new AddCommentModel { CommentId = Guid.NewGuid().ToString(), ObjectId = activityId, Content = "做得很好", ObjectSenderId = ConfigBase.UserId,
                ParentId = string.Empty, UserId = ConfigBase.UserId, ReplyId = string.Empty, ReplyUserName = string.Empty };
            Assert.True(Done(new AddCommentHandler().PostWithJWT(post)));

            var comment = Data<JToken>(new GetCommentListHandler(activityId, ConfigBase.UserId).GetWithJWT()).Single();
            Assert.Equal("做得很好", (string)comment["Content"]);
            // SenderName is the TeacherName of the account that posted.
            Assert.Equal(api.Server.Store.FindAccount(ConfigBase.UserId).TeacherName, (string)comment["SenderName"]);
        }

        /// <summary>
        /// UCActivityStatisticsViewModel: for each grade of the year, every activity counts for each field of its type (a type
        /// for 语言 and 科学 with two activities, one for 语言 with one); the overview per grade level lists them by year.
        /// </summary>
        [Fact]
        public void ActivityStatistics_CountsPerField()
        {
            SchoolApi.Routes.SchoolClass c;
            string gradeId = (string)PlanGrade(4, out c)["Id"];
            var week = FirstWeek();
            var info = WeekInfo(week, gradeId, "");
            // Type both (语言, 科学) gets 儿歌 and 种子, and type language (语言) gets 故事. Each activity
            // counts once per field of its type, so 语言 = 2 + 1 = 3 and 科学 = 2.
            string both = SaveWeekWithType(week, info, gradeId, "09:00", "语言", "科学"), language = AddType(info, "10:00", "语言");
            AddActivity(info, gradeId, both, "儿歌", 0, ConfigBase.UserId);
            AddActivity(info, gradeId, both, "种子", 1, ConfigBase.UserId);
            AddActivity(info, gradeId, language, "故事", 2, ConfigBase.UserId);

            var fields = Data<JToken>(new GetActivityStatisticsByYearHandler(api.Server.Store.School.CurrentYearId).GetWithJWT()).Single(g => (string)g["GradeId"] == gradeId)["FieldStatistics"];
            Assert.Equal(3, (int)fields["语言"]);
            Assert.Equal(2, (int)fields["科学"]);
            var level = Data<JToken>(new GetAllActivityStatisticsHandler(ConfigBase.SchoolId).GetWithJWT()).Single(g => (int)g["GradeLevel"] == 4);
            // The per-level overview lists the current year's 科学 count of 2 for level 4.
            Assert.Contains(level["YearList"], y => (string)y["YearName"] == api.Server.Store.School.CurrentYearName && (string)y["FieldName"] == "科学" && (int)y["ActivityCount"] == 2);
        }

        /// <summary>
        /// UCUseStatisticsViewModel: a teacher of a grade level-3 class, found by name, counted within the dates: two activities
        /// added (one with courseware), a record appraising two children, two articles of a type (average score).
        /// </summary>
        [Fact]
        public void UseStatistics_CountsRecordedUse()
        {
            SchoolApi.Routes.SchoolClass c;
            string gradeId = (string)PlanGrade(3, out c)["Id"];
            // A new account with a unique name, so the name filter below returns only this
            // teacher.
            var teacher = new SchoolApi.Account { Id = Guid.NewGuid().ToString(), LoginName = Unique("t"), TeacherName = Unique("统计老师") };
            var type = new SchoolApi.Routes.ArchivesType { Id = Guid.NewGuid().ToString(), SchoolId = ConfigBase.SchoolId, TypeName = Unique("随笔") };
            string recordId = Guid.NewGuid().ToString();
            lock (api.Server.Store)
            {
                var baseInfo = SchoolApi.Routes.BaseInfo.Of(api.Server.Store);
                var data = SchoolApi.Routes.TeachPlanData.Of(api.Server.Store);
                api.Server.Store.Accounts.Add(teacher);
                // Links the teacher to the level-3 class. The statistics row reports that class's
                // name.
                baseInfo.TeacherClasses.Add(new SchoolApi.Routes.TeacherClass { TeacherId = teacher.Id, ClassId = c.Id, PositionId = 1, StartDate = DateTime.Today });
                // One record by the teacher dated now, with the two appraisals added in the loop
                // below.
                data.Records.Add(new SchoolApi.Routes.TeachRecord { Id = recordId, SenderId = teacher.Id, ClassId = c.Id, AddDate = DateTime.Now });
                foreach (var name in new[] { "小明", "小红" })
                {
                    var s = new SchoolApi.Routes.Student { Id = Guid.NewGuid().ToString(), Name = name };
                    baseInfo.Students.Add(s);
                    data.Appraisals.Add(new SchoolApi.Routes.StudentAppraise { RecordId = recordId, StudentId = s.Id, Id = Guid.NewGuid().ToString() });
                }
                data.ArticleTypes.Add(type);
                data.Articles.Add(new SchoolApi.Routes.Article { Id = Guid.NewGuid().ToString(), TypeId = type.Id, TeacherId = teacher.Id, AddDate = DateTime.Now, Score = 4 });
                // Scores 4 and 2 give the average of 3.0 expected below.
                data.Articles.Add(new SchoolApi.Routes.Article { Id = Guid.NewGuid().ToString(), TypeId = type.Id, TeacherId = teacher.Id, AddDate = DateTime.Now, Score = 2 });
            }
            var week = FirstWeek();
            var info = WeekInfo(week, gradeId, "");
            string typeId = SaveWeekWithType(week, info, gradeId, "09:00");
            AddActivity(info, gradeId, typeId, "手工", 0, teacher.Id);
            // Both activities are added with the teacher as AdderId. Only the second has a
            // courseware id.
            AddActivity(info, gradeId, typeId, "儿歌", 1, teacher.Id, Guid.NewGuid().ToString());

            Assert.Contains(Data<JToken>(new GetArchivesTypeListForFilterHandler(ConfigBase.SchoolId, false).GetWithJWT()), t => (string)t["Id"] == type.Id && (string)t["DicName"] == type.TypeName);
            // Grade level 3, the teacher's name and the last seven days select a single row.
            var row = Data<JToken>(new GetTeacherUseStatisticsListHandler(api.Server.Store.School.CurrentYearId, 3, teacher.TeacherName, DateTime.Today.AddDays(-7), DateTime.Today).GetWithJWT()).Single();
            Assert.Equal(c.Name, (string)row["ClassName"]);
            // 2 activities added, 1 with courseware, 1 record and 2 children appraised in it.
            Assert.Equal(new[] { 2, 1, 1, 2 }, new[] { "AcivityPlanCount", "CoursewareCount", "RecordCount", "StudentAppraiseCount" }.Select(k => (int)row[k]));
            var articles = row["ArticleStatisticsList"].Single(a => (string)a["TypeId"] == type.Id);
            Assert.Equal(2, (int)articles["ArticleCount"]);
            Assert.Equal(3.0, (double)articles["Score"]);
        }
        #endregion
    }
}
