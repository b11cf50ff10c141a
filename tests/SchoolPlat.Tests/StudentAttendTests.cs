/*
 * Exercises the pickup-card screens and the child attendance statistics by calling the handlers
 * their view models use and checking what the shared server answers. Each test seeds its own class
 * with NewClass, which writes straight into the server store under a lock, so its students and
 * relatives are kept apart from other tests' data. Swipes are added the same way. Card tests take
 * relatives from 未发卡 through binding to unbinding. The statistics test derives class, daily,
 * per-student and per-day detail figures from four swipes. The constructor's login and
 * ConfigBase.SchoolId must come before any handler call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models.StudentAttend;
using SchoolApi;
using SchoolApi.Routes;
using Xunit;
using static SchoolPlat.Tests.ApiFixture;

namespace SchoolPlat.Tests
{
    /// <summary>
    /// StudentAttend: 接送卡管理 (UCCardListViewModel, BatchCardWindow, ReadCardWindow) and 幼儿考勤统计
    /// (UCClassStatistics, UCStudentStatistics, UCStudentAttendDetail view models), driven through the handlers they call,
    /// with the arguments they pass, against stubs/SchoolApi.
    /// </summary>
    [Collection("Api")]
    public class StudentAttendTests
    {
        private readonly ApiFixture api;
        private readonly BaseInfo data;

        public StudentAttendTests(ApiFixture api)
        {
            this.api = api;
            // Runs for every test, before any of the ...WithJWT handler calls below.
            api.Login();
            // The school id is read from the server's own store, so queries target the school that
            // seeded data belongs to.
            ConfigBase.SchoolId = api.Server.Store.School.Id;
            // The store's base lists. NewClass adds years, grades, classes, students and relatives
            // to them directly.
            data = BaseInfo.Of(api.Server.Store);
        }

        static string NewCardNo()
        {
            // A random nine-digit card number. Each test binds numbers it drew itself rather than
            // fixed ones.
            return new Random().Next(100000000, 999999999).ToString();
        }

        #region 准备数据（幼儿管理等界面所加的）
        /// <summary>
        /// An old school year (kept out of the way of the current one) with one class holding one student per name, each with a relative "妈妈" without card.
        /// </summary>
        SchoolClass NewClass(params string[] names)
        {
            // Takes the same lock on the store object that the other tests take before changing
            // it, so seeding does not interleave with theirs.
            lock (api.Server.Store)
            {
                // Dates in 2000–2001 keep this year apart from the school's current year, which
                // other tests use.
                var year = new SchoolYear { Id = Store.NewId(), Name = "测试学年", StartDate = new DateTime(2000, 9, 1), EndDate = new DateTime(2001, 7, 31) };
                var grade = new Grade { Id = Store.NewId(), YearId = year.Id, Name = "小班", Level = 1 };
                var c = new SchoolClass { Id = Store.NewId(), GradeId = grade.Id, Name = "小一班", OrderNum = 1 };
                data.Years.Add(year);
                data.Grades.Add(grade);
                data.Classes.Add(c);
                for (int i = 0; i < names.Length; i++)
                {
                    var s = new Student { Id = Store.NewId(), Name = names[i], Sex = "男", GrowingNo = data.NextNo(), Birthday = DateTime.Today.AddYears(-4) };
                    var parent = new Parent { Id = Store.NewId(), Phone = "139" + new Random().Next(10000000, 99999999), GrowingNo = data.NextNo() };
                    data.Students.Add(s);
                    // StudentNo follows the order of the names passed in, starting at 1.
                    data.StudentClasses.Add(new StudentClass { Id = Store.NewId(), StudentId = s.Id, ClassId = c.Id, StudentNo = i + 1, StartDate = year.StartDate });
                    data.Parents.Add(parent);
                    // Each student gets exactly one relative, 妈妈, with no card. Every CardList row
                    // therefore starts with a single card entry in state 未发卡, which the tests'
                    // Single() calls rely on.
                    data.Relations.Add(new Relation { Id = Store.NewId(), StudentId = s.Id, UserId = parent.Id, RelationName = "妈妈", IsMain = 1 });
                }
                return c;
            }
        }

        string YearOf(SchoolClass c)
        {
            // Goes through the class's grade to its year. The statistics handlers are queried per
            // year.
            return data.GradeOf(c).YearId;
        }
        #endregion

        #region 接送卡管理
        /// <summary>
        /// UCCardListViewModel.LoadStudentList
        /// </summary>
        static List<StudentCardModel> CardList(string classId, string searchKey)
        {
            // The key is trimmed as the view model does. Data unwraps the response into the list
            // type and fails if it cannot be read.
            return Data<List<StudentCardModel>>(new GetStudentCardListHandler(ConfigBase.SchoolId, classId, searchKey.Trim()).GetWithJWT());
        }

        /// <summary>
        /// IsExsitCardNo: 0 new card, 2 bound
        /// </summary>
        static int CardStatus(string cardNo)
        {
            // The status arrives as the response's Data object and is converted to int.
            return Convert.ToInt32(new GetCardStatusHandler(cardNo, ConfigBase.SchoolId).GetWithJWT().Data);
        }

        /// <summary>
        /// UCCardListViewModel.AddCard, after NewUserWindow
        /// </summary>
        static E_Relation_Status AddCard(string phone, string studentId, string relationName, string cardNo)
        {
            var dic = new Dictionary<string, string> { { "phone", phone }, { "studentId", studentId }, { "relationName", relationName }, { "cardNo", cardNo } };
            return Data<E_Relation_Status>(new AddUserHandler().PostWithJWT(dic));
        }

        /// <summary>
        /// BindCard of UCCardListViewModel and BatchCardWindow: the answer must be a CardInfoModel
        /// </summary>
        static CardInfoModel BindCard(CardInfoModel card, string cardNo)
        {
            var response = new BindCardHandler().PostWithJWT(new Dictionary<string, string> { { "relationId", card.RelationId }, { "cardNo", cardNo } });
            // Any status other than 1 gives null, so callers can assert NotNull. On success, Data
            // is turned back into JSON text and read as a CardInfoModel.
            return response.ResponseStatus == 1 ? JsonHelper.ToObject<CardInfoModel>(response.Data.ToString()) : null;
        }

        [Fact]
        public void CardList_IssueCardToNewRelative_IsListedAndReadBack()
        {
            var c = NewClass("王小明");
            // The class has a single student, so Single gives its row and StudentId names the
            // student the new relative is added to.
            var student = CardList(c.Id, string.Empty).Single();
            string cardNo = NewCardNo();

            Assert.Equal(E_Relation_Status.成功, AddCard("13700001111", student.StudentId, "爸爸", cardNo));

            // "小明" finds "王小明" by part of the name.
            var row = CardList(c.Id, "小明").Single();
            // Only 爸爸's card is bound, so CardTotalNum is 1. RelationNum also counts 妈妈, which
            // makes 2.
            Assert.Equal(1, row.CardTotalNum);
            Assert.Equal(2, row.RelationNum);
            Assert.Equal(E_Card_Status.正常, row.CardList.Single(p => p.RelationName == "爸爸").CurrentStatus);
            // ReadCardCommand: a bound card opens ReadCardWindow with its student and relative.
            Assert.Equal(2, CardStatus(cardNo));
            var read = Data<StudentCardModel>(new GetStudentCardByCardNoHandler(cardNo).GetWithJWT());
            Assert.Equal("王小明", read.StudentName);
            Assert.Equal("13700001111", read.CardList.Single(p => p.CardNo == cardNo).Phone);
        }

        [Fact]
        public void BatchCard_BindsInTurn_CancelAndResetFreeTheCards()
        {
            var c = NewClass("甲", "乙");
            // One card entry per student, taken in list order. cards[0] gets first and cards[1]
            // gets second, and the list read back is compared in that same order.
            var cards = CardList(c.Id, string.Empty).Select(s => s.CardList.Single()).ToList();
            Assert.All(cards, p => Assert.Equal(E_Card_Status.未发卡, p.CurrentStatus));
            string first = NewCardNo(), second = NewCardNo();

            var bound = BindCard(cards[0], first);
            Assert.NotNull(BindCard(cards[1], second));
            Assert.Equal(new[] { first, second }, CardList(c.Id, string.Empty).Select(s => s.CardList.Single().CardNo));

            // BindCardCommand on a bound card cancels it by its CardId; ResetCardCommand unbinds a read card by its number.
            Assert.True(Done(new UnBindCardHandler().PostWithJWT(bound.CardId)));
            Assert.True(Done(new UnBindCardByCardNoHandler().PostWithJWT(second)));
            // After unbinding, the first number reads as a new card (0) again.
            Assert.Equal(0, CardStatus(first));
            // Both unbind paths leave neither student with a card.
            Assert.All(CardList(c.Id, string.Empty), s => Assert.Equal(0, s.CardTotalNum));
        }
        #endregion

        #region 幼儿考勤统计
        [Fact]
        public void ClassStatistics_ClassStudentAndDayFiguresComeFromSwipes()
        {
            var c = NewClass("赵一", "钱二");
            // Ordered by StudentNo, so ids[0] is 赵一 and ids[1] is 钱二.
            var ids = data.StudentClasses.Where(x => x.ClassId == c.Id).OrderBy(x => x.StudentNo).Select(x => x.StudentId).ToList();
            // monday is the week start GetBeginDate gives for today, moved back seven days, and
            // sunday is six days after it. The whole range lies in the past, so every school day
            // in it counts.
            DateTime monday = PublicHelper.GetBeginDate(DateTime.Today).AddDays(-7), sunday = monday.AddDays(6);
            lock (api.Server.Store)
            {
                var signs = StudentAttendRoutes.SignsOf(api.Server.Store);
                // 赵一 swipes at 08:00 and 17:00 on the first day and at 08:00 on the second day. 钱二
                // swipes once on the first day.
                signs.Add(new StudentSign { StudentId = ids[0], SignTime = monday.AddHours(8) });
                signs.Add(new StudentSign { StudentId = ids[0], SignTime = monday.AddHours(17) });
                signs.Add(new StudentSign { StudentId = ids[0], SignTime = monday.AddDays(1).AddHours(8) });
                signs.Add(new StudentSign { StudentId = ids[1], SignTime = monday.AddHours(8) });
            }

            // UCClassStatisticsViewModel.LoadAttendList with the grade "全部" (empty id)
            var row = Data<List<ClassAttendStatisticsModel>>(new GetClassAttendStatisticsHandler(YearOf(c), string.Empty, monday, sunday).GetWithJWT()).Single();
            Assert.Equal(2, row.StudentCount);
            // 2 students × 5 school days = 10 student-days, of which 3 are attended: 赵一's two days
            // and 钱二's one. 3 / 10 = 0.3, and the two swipes on one day count as a single day.
            Assert.Equal(0.3, row.AttendRate, 3);
            // ExportClassStatisticsCommand: ReportWinow.ShowClassEverydayAttendReport, one row per school day
            var daily = Data<List<ClassAttendDetailModel>>(new GetClassAttendDetailHandler(c.Id, monday, sunday).GetWithJWT());
            // The first day has both children and the second only 赵一. The other three school days
            // have none; weekend days are not rows.
            Assert.Equal(new[] { 2, 1, 0, 0, 0 }, daily.Select(d => d.AttendCount));
            // UCStudentStatisticsViewModel.LoadAttendList (ShowDetailCommand)
            var first = Data<List<StudentAttendStatisticsModel>>(new GetClassStudentAttendStatisticsHandler(YearOf(c), c.Id, monday, sunday).GetWithJWT())[0];
            // Row 0 is 赵一: 5 school days, 2 attended, 3 absent.
            Assert.Equal(new[] { 5, 2, 3 }, new[] { first.TotalDayCount, first.AttendDayCount, first.AbsenceDayCount });
            // UCStudentAttendDetailViewModel.LoadAttendList
            var days = Data<List<StudentAttendDetailModel>>(new GetStudentAttendDetailHandler(first.StudentId, monday, sunday).GetWithJWT());
            Assert.Equal(5, days.Count);
            // Both swipes of the first day are listed as HH:mm, separated by a space.
            Assert.Equal("08:00 17:00", days[0].SignTimes);
            // The third school day has no swipe, so its status is 缺勤.
            Assert.Equal(new[] { E_Attend_Status.出勤, E_Attend_Status.出勤, E_Attend_Status.缺勤 }, days.Take(3).Select(d => d.Status).ToArray());
        }
        #endregion
    }
}
