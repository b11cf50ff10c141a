/*
 * Covers password recovery, phone binding, the menu built from a role's modules and the home page
 * figures. New accounts and seed data are written into the fixture server's store, while codes,
 * roles and statistics go through the request handlers. Signed requests (PostWithSign,
 * GetWithSign) serve flows that happen before or outside login. JWT requests rely on the token
 * from the login in the constructor. The store is shared with other tests, so the home page test
 * compares totals before and after its additions rather than absolute values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxroVo.CoreLibrary.CoreBase;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.Account;
using Quabetor.HttpRequest.Models.HomePage;
using Quabetor.HttpRequest.Models.Role;
using SchoolApi.Routes;
using Xunit;
using static SchoolPlat.Tests.ApiFixture;

namespace SchoolPlat.Tests
{
    /// <summary>
    /// SchoolPlat: forgot password, phone binding, device check, the menu's permission list and the home page,
    /// driven through the handlers the way its view models call them.
    /// </summary>
    [Collection("Api")]
    public class SchoolPlatTests
    {
        readonly ApiFixture api;

        public SchoolPlatTests(ApiFixture api)
        {
            this.api = api;
            api.Login();
            // Handlers that take no school id argument read it from this static, so it must be set
            // before any call.
            ConfigBase.SchoolId = api.Server.Store.School.Id;
        }

        /// <summary>
        /// A new account (teacher) in the stand-in; phone may be null.
        /// </summary>
        SchoolApi.Account NewAccount(string phone, string roleId = null)
        {
            // Login and teacher names carry random GUID characters so repeated runs never collide.
            // The password is kept in plain form, and the tests log in with "old123".
            var a = new SchoolApi.Account { Id = Guid.NewGuid().ToString(), LoginName = "t" + Guid.NewGuid().ToString("N").Substring(0, 8), Password = "old123", TeacherName = "教师" + Guid.NewGuid().ToString("N").Substring(0, 4), Phone = phone, RoleId = roleId };
            // Only accounts without a role are made super admins. The menu test gives its account
            // a role so the menu follows that role's modules.
            if (roleId == null) a.IsSuperAdmin = 1;
            lock (api.Server.Store) api.Server.Store.Accounts.Add(a);
            return a;
        }

        static string NewPhone()
        {
            // Always "139" followed by 8 digits, 11 in all, because Next's upper bound is
            // exclusive. Seeding from a GUID hash keeps numbers made in quick succession from
            // repeating.
            return "139" + new Random(Guid.NewGuid().GetHashCode()).Next(10000000, 99999999);
        }

        /// <summary>
        /// SendPhoneCode as the views call it; the code the stand-in "sent" is read from its store.
        /// </summary>
        PhoneCodeModel SendCode(string phone, out string code)
        {
            // The body is null because the phone number is passed to the handler's constructor.
            var sent = Data<PhoneCodeModel>(new SendPhoneCodeHandler(phone).PostWithSign(null));
            // The code is read by CodeId under the store lock. It is null if no such code was
            // stored.
            lock (api.Server.Store) code = api.Server.Store.PhoneCodes.Where(c => c.Id == sent.CodeId).Select(c => c.Code).FirstOrDefault();
            return sent;
        }

        /// <summary>
        /// ForgetPwdWindowViewModel: the phone's account, a code sent and sent again by voice (the code id of the
        /// voice answer kept), checked, the new password set; AuthenticationWindow's device check sends and checks the same way.
        /// </summary>
        [Fact]
        public void ForgetPassword_ByVoiceCode_NewPasswordLogsIn()
        {
            var phone = NewPhone();
            var a = NewAccount(phone);
            // The account id comes back as the Data of a signed GET, so no login is needed.
            Assert.Equal(a.Id, new GetPhoneUserHandler(phone).GetWithSign().Data.ToString());
            string code;
            var sent = SendCode(phone, out code);
            Assert.Equal(E_PhoneCode_Send.发送成功, sent.SendStatus);
            // The voice resend is keyed by the first CodeId and answers with its own CodeId, which
            // is what the later checks use.
            var voice = Data<PhoneCodeModel>(new SendVoicePhoneCodeHandler(sent.CodeId).PostWithSign(null));
            Assert.Equal(E_PhoneCode_Send.发送成功, voice.SendStatus);

            // The code read for the first send is accepted under the voice CodeId, so the resend
            // keeps the same code.
            Assert.True(Done(new ValidCodeHandler(voice.CodeId, code).PostWithSign(null)));
            var model = new UpdatePwdDirectlyModel { UserId = a.Id, CodeId = voice.CodeId, Code = code, Password = "new456" };
            Assert.True(Done(new UpdatePasswordDirectlyHandler().PostWithSign(model)));

            // Logging in with the new password is the end-to-end proof that the update was stored.
            Assert.Equal(E_Login.登录成功, api.Login(a.LoginName, "new456").LoginStatus);
        }

        /// <summary>
        /// LoginSuccess opens BindingPhoneWindow for an account without phone; UpdatePhoneWindow (个人信息) sends the
        /// same SendPhoneCode and BindPhone requests.
        /// </summary>
        [Fact]
        public void BindPhone_WithSentCode_IsShownAtNextLogin()
        {
            var a = NewAccount(null);
            // An account created without a phone reports IsPhoneEmpty 1 at login.
            Assert.Equal(1, api.Login(a.LoginName, "old123").IsPhoneEmpty);

            var phone = NewPhone();
            string code;
            var sent = SendCode(phone, out code);
            var bind = new BindPhoneModel { CodeId = sent.CodeId, CodeNo = code, Phone = phone, UserId = a.Id };
            // This result is an E_BindPhone status rather than a plain success flag.
            Assert.Equal(E_BindPhone.绑定成功, Data<E_BindPhone>(new BindPhoneHandler().PostWithSign(bind)));

            var login = api.Login(a.LoginName, "old123");
            Assert.Equal(0, login.IsPhoneEmpty);
            // The next login reports the bound number itself.
            Assert.Equal(phone, login.PhoneNumber);
        }

        /// <summary>
        /// MainWindowViewModel.GetTeacherAccountInfo after a role's modules are saved (UCRoleModuleViewModel.SaveCommand):
        /// parents (blank ParentId) by number, each with its children by number.
        /// </summary>
        [Fact]
        public void Menu_FollowsRoleModules()
        {
            var role = new AddRoleModel { RoleId = Guid.NewGuid().ToString(), RoleName = Unique("菜单"), SchoolId = ConfigBase.SchoolId };
            Assert.True(Done(new AddRoleHandler().PostWithJWT(role)));
            var a = NewAccount(NewPhone(), role.RoleId);
            List<SchoolApi.Permission> all;
            // The list is copied under the lock, so the queries below run on a snapshot.
            lock (api.Server.Store) all = api.Server.Store.Permissions.ToList();
            // Single fails if a permission name is missing or appears twice.
            var ids = new[] { "角色管理", "班级管理", "个人信息" }.Select(name => all.Single(p => p.PermissionName == name).Id).ToList();
            Assert.True(Done(new AddRoleModuleHandler().PostWithJWT(new AddRoleModuleModel { RoleId = role.RoleId, ModuleIdList = ids })));

            var list = Data<AccountModel>(new GetTeacherAccountInfoHandler(a.Id, HttpRequestBase.APPID).GetWithJWT()).PermissionList;
            // Builds "parent:child,child;…" from roots with a blank ParentId, with both levels
            // ordered by PermissionNum.
            string menu = string.Join(";", list.Where(p => string.IsNullOrWhiteSpace(p.ParentId)).OrderBy(p => p.PermissionNum)
                .Select(p => p.PermissionName + ":" + string.Join(",", list.Where(c => c.ParentId == p.Id).OrderBy(c => c.PermissionNum).Select(c => c.PermissionName))));
            // Only children were granted, yet their parents appear in the list. 个人信息 comes before
            // 角色管理 by number, not by the order in which ids were sent.
            Assert.Equal("基础信息管理:班级管理;系统设置:个人信息,角色管理", menu);
        }

        [Fact]
        public void HomePage_TotalsChartsAndRankings_ComputedFromWhatIsAdded()
        {
            // Falls back to the school's current year when ConfigBase has none set.
            string yearId = ConfigBase.CurrentYearId ?? api.Server.Store.School.CurrentYearId;
            // The store is shared, so the totals are taken as a baseline and only the differences
            // are asserted.
            var before = Data<CountModel>(new GetCountModelHandler(yearId).GetWithJWT());

            // a grade, a class with two children (A with a main relation), a teacher, a workbook with three works
            var info = BaseInfo.Of(api.Server.Store);
            var grade = new Grade { Id = Guid.NewGuid().ToString(), YearId = yearId, Name = "测试年级", Level = 5 };
            var cls = new SchoolClass { Id = Guid.NewGuid().ToString(), GradeId = grade.Id, Name = "首页班" + Guid.NewGuid().ToString("N").Substring(0, 4), OrderNum = 1 };
            var sa = new Student { Id = Guid.NewGuid().ToString(), Name = "明" + Guid.NewGuid().ToString("N").Substring(0, 4) };
            var sb = new Student { Id = Guid.NewGuid().ToString(), Name = "红" + Guid.NewGuid().ToString("N").Substring(0, 4) };
            var teacher = NewAccount(NewPhone());
            var book = new Workbook { Id = Guid.NewGuid().ToString(), ClassId = cls.Id, TeacherId = teacher.Id, AddDate = DateTime.Now };
            // d1 is the latest weekday before today, and d2 the weekday before d1. For example, on
            // a Monday d1 is Friday and d2 is Thursday.
            DateTime d1 = DateTime.Today.AddDays(-1);
            while (d1.DayOfWeek == DayOfWeek.Saturday || d1.DayOfWeek == DayOfWeek.Sunday) d1 = d1.AddDays(-1);
            DateTime d2 = d1.AddDays(-1);
            while (d2.DayOfWeek == DayOfWeek.Saturday || d2.DayOfWeek == DayOfWeek.Sunday) d2 = d2.AddDays(-1);
            lock (api.Server.Store)
            {
                info.Grades.Add(grade);
                info.Classes.Add(cls);
                info.Students.AddRange(new[] { sa, sb });
                info.StudentClasses.Add(new StudentClass { Id = Guid.NewGuid().ToString(), StudentId = sa.Id, ClassId = cls.Id, StartDate = DateTime.Today });
                info.StudentClasses.Add(new StudentClass { Id = Guid.NewGuid().ToString(), StudentId = sb.Id, ClassId = cls.Id, StartDate = DateTime.Today });
                // Only the first child has a main relation. Its display name, the child's name
                // plus 妈妈, is looked up in the parent ranking.
                info.Relations.Add(new Relation { Id = Guid.NewGuid().ToString(), StudentId = sa.Id, RelationName = "妈妈", IsMain = 1 });
                var works = WorkbookData.Of(api.Server.Store);
                works.Books.Add(book);
                // Three works by two file types plus one more: the deltas on 482 expect one photo
                // and one video from them. All three count toward the class score of 3 on 501.
                works.Files.Add(new WorkbookFile { Id = Guid.NewGuid().ToString(), BookId = book.Id, StudentId = sa.Id, FileType = 1, CommentTeacherId = teacher.Id });
                works.Files.Add(new WorkbookFile { Id = Guid.NewGuid().ToString(), BookId = book.Id, StudentId = sa.Id, FileType = 2 });
                works.Files.Add(new WorkbookFile { Id = Guid.NewGuid().ToString(), BookId = book.Id, StudentId = sb.Id, FileType = 3 });
                var signs = StudentAttendRoutes.SignsOf(api.Server.Store);
                // The first child signs twice on d1 (08:00 and 17:00), the second child once on
                // d1, and the first child once on d2.
                signs.Add(new StudentSign { StudentId = sa.Id, SignTime = d1.AddHours(8) });
                signs.Add(new StudentSign { StudentId = sa.Id, SignTime = d1.AddHours(17) });
                signs.Add(new StudentSign { StudentId = sb.Id, SignTime = d1.AddHours(8) });
                signs.Add(new StudentSign { StudentId = sa.Id, SignTime = d2.AddHours(8) });
            }

            var after = Data<CountModel>(new GetCountModelHandler(yearId).GetWithJWT());
            // The deltas expect two children, one teacher, one photo, one video and one workbook.
            Assert.Equal(new[] { 2, 1, 1, 1, 1 }, new[] { after.ChildCount - before.ChildCount, after.TeacherCount - before.TeacherCount,
                after.PhotoCount - before.PhotoCount, after.VideoCount - before.VideoCount, after.WorkbookCount - before.WorkbookCount });

            // UCSearchOption: "全部" first (Id "" is clicked directly), the class under its grade
            var options = Data<Dictionary<string, List<SearchOptionModel>>>(new GetSearchOptionsHandler(yearId).GetWithJWT());
            // The first grade option is "全部", with an empty id.
            Assert.Equal(string.Empty, options["年级列表"][0].Id);
            Assert.Contains(options["年级列表"], o => o.Id == grade.Id && o.OptionType == 0);
            Assert.Contains(options["班级列表"], o => o.Id == cls.Id && o.ParentId == grade.Id && o.OptionType == 1);

            // the charts for the class, over the dates the view model passes
            string start = DateTime.Now.AddMonths(-1).ToString(), end = DateTime.Now.AddDays(1).ToString();
            var attend = Data<Dictionary<DateTime, int>>(new GetStudentAttendStatisticsHandler(ConfigBase.SchoolId, string.Empty, cls.Id, start, end).GetWithJWT());
            // d1 has three signs but two children, so attendance counts children, not signs. d2
            // has one.
            Assert.Equal(2, attend[d1]);
            Assert.Equal(1, attend[d2]);
            var stats = Data<List<ClassStatisticsModel>>(new GetClassStatisticsHandler(ConfigBase.SchoolId, string.Empty, cls.Id, start, end).GetWithJWT());
            // On d2 two children are expected, one came and one was absent, in the order 应到, 实到,
            // 缺勤.
            Assert.Equal(new[] { 2, 1, 1 }, stats.Where(s => s.ItemDate == d2).Select(s => s.ItemNum).ToArray()); // 应到 实到 缺勤

            // rankings
            var classes = Data<List<RankingModel>>(new GetClassRankingHandler(yearId).GetWithJWT());
            Assert.Equal(3, classes.Single(r => r.DisplayName == cls.Name).Score);
            Assert.Equal(2, Data<List<RankingModel>>(new GetTeacherRankingHandler(yearId).GetWithJWT()).Single(r => r.DisplayName == teacher.TeacherName).Score);
            Assert.Equal(2, Data<List<RankingModel>>(new GetParentRankingHandler(yearId).GetWithJWT()).Single(r => r.DisplayName == sa.Name + "妈妈").Score);
        }
    }
}
