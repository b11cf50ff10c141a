/*
 * Tests teacher attendance features by calling the same HTTP handlers the view models use against
 * a stub server. All tests in the "Api" collection share one ApiFixture and its in-memory Store,
 * so each test creates its own teacher, shift and group with fresh ids and looks rows up by those
 * ids rather than relying on counts across the whole school. The helpers must run in a fixed
 * order: a teacher first, then a shift and a group holding that teacher, then a week's arrangement
 * for the group. Dates are all offsets from the Monday field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using E_Card_Status = Quabetor.HttpRequest.Models.StudentAttend.E_Card_Status;
using Quabetor.HttpRequest.Models.TeacherAttend;
using SchoolApi;
using Xunit;
using static SchoolPlat.Tests.ApiFixture;

namespace SchoolPlat.Tests
{
    /// <summary>
    /// TeacherAttend: 教师发卡, 考勤设置, 排班管理, 每日考勤, 考勤统计, driven through the handlers their view models
    /// call, with the arguments they pass, against stubs/SchoolApi.
    /// </summary>
    [Collection("Api")]
    public class TeacherAttendTests
    {
        private readonly ApiFixture api;
        // 2025-03-03 is a Monday
        private static readonly DateTime Monday = new DateTime(2025, 3, 3);

        /// <summary>
        /// xUnit builds a new instance for every test, so this login and school setup runs before
        /// each one. Every handler below passes ConfigBase.SchoolId, so it must be set before any
        /// helper is called.
        /// </summary>
        public TeacherAttendTests(ApiFixture api)
        {
            this.api = api;
            api.Login();
            ConfigBase.SchoolId = api.Server.Store.School.Id;
        }

        /// <summary>
        /// A teacher as 教师管理 adds one (an account of the school).
        /// </summary>
        string NewTeacher()
        {
            // Store.NewId makes the login name and name suffix unique across runs sharing the
            // store. Substring(0, 4) requires NewId to return at least four characters.
            var a = new Account { Id = Store.NewId(), LoginName = "t" + Store.NewId(), TeacherName = "教师" + Store.NewId().Substring(0, 4), Phone = "13800000000", Sex = "女" };
            // The lock on the Store object serializes this Add with any other code that locks the
            // same store.
            lock (api.Server.Store) api.Server.Store.Accounts.Add(a);
            return a.Id;
        }

        /// <summary>
        /// 考勤设置: a 08:00-17:00 shift (editworktimewindow) and a group looping it by day, with the teacher in it.
        /// </summary>
        string NewGroupWithShift(string teacherId, out WorkTimeModel shift)
        {
            // The shift is handed back through the out parameter so a test can later flip IsValid
            // on the same object and post it again.
            shift = new WorkTimeModel { Id = Guid.NewGuid().ToString(), SchoolId = ConfigBase.SchoolId, WorkTimeName = "白班", FirstStartWorkTime = "08:00", FirstEndWorkTime = "17:00", SignCount = 2, IsValid = 1 };
            Assert.True(Done(new AddWorkTimeHandler().PostWithJWT(shift)));
            // IsWorkInHoliday = false is what the arrangement test relies on when it expects only
            // 5 of 7 days to carry the shift.
            var group = new AddAttendGroupModel
            {
                Id = Guid.NewGuid().ToString(), AttendGroupName = "组" + Store.NewId().Substring(0, 4), LoopRule = E_LoopRule.按天循环, IsWorkInHoliday = false,
                WorkTimeLoop = new List<DicModel> { new DicModel { Id = shift.Id, DicName = shift.WorkTimeName } }, GroupLeader = new List<DicModel>(), SchoolId = ConfigBase.SchoolId
            };
            Assert.True(Done(new AddAttendGroupHandler().PostWithJWT(group)));
            // Membership is posted after the group exists. AttendSetting later expects MemberCount
            // to be exactly 1 from this single teacher.
            Assert.True(Done(new UpdateTeacherAttendGroupHandler().PostWithJWT(new JoinAttendGroupModel { AttendGroupId = group.Id, SchoolId = ConfigBase.SchoolId, TeacherIds = new List<string> { teacherId } })));
            return group.Id;
        }

        void AutoArrangeWeek(string groupId)
        {
            // Monday to Monday.AddDays(6) spans seven days inclusive. The same model goes to both
            // handlers, arrangement first and then the attendance update.
            var model = new AutoArrangeWorkTimeModel { AttendGroupId = groupId, StartDate = Monday, EndDate = Monday.AddDays(6) };
            Assert.True(Done(new AutoArrangeWorkTimeHandler().PostWithJWT(model)));
            Assert.True(Done(new UpdateTeacherAttendHandler().PostWithJWT(model)));
        }

        [Fact]
        public void TeacherCard_BindShowsItAsBound_AndResetFreesIt()
        {
            // Random.Next excludes its upper bound, so card numbers fall in 100000000..999999998.
            string teacher = NewTeacher(), cardNo = new Random().Next(100000000, 999999999).ToString();
            var bind = new Dictionary<string, string> { { "teacherId", teacher }, { "cardNo", cardNo }, { "adderId", ConfigBase.UserId } };
            Assert.True(Done(new BindTeacherCardHandler().PostWithJWT(bind)));
            // 发卡前读卡看卡状态（UCTeacherCardListViewModel.IsExsitCardNo）：已绑定的卡不再发
            Assert.Equal((int)E_Card_ExistStatus.已绑定, Convert.ToInt32(new GetCardStatusHandler(cardNo, ConfigBase.SchoolId).GetWithJWT().Data));

            // Single fails if the teacher has zero rows or more than one row, so this also checks
            // that binding creates no duplicate.
            var row = Data<List<TeacherCardModel>>(new GetTeacherCardListHandler(ConfigBase.SchoolId, "").GetWithJWT()).Single(x => x.TeacherId == teacher);
            Assert.Equal(E_Card_Status.正常, row.CardStatus);
            Assert.Equal(cardNo, row.CardNo);
            // Looking the card up by number must reach the same teacher as the list row.
            Assert.Equal(row.TeacherName, Data<TeacherCardModel>(new GetTeacherCardByCardNoHandler(cardNo).GetWithJWT()).TeacherName);

            Assert.True(Done(new UnBindTeacherCardHandler().PostWithJWT(cardNo)));
            // After unbinding, the teacher's row still exists; only its status changes to 未发卡.
            row = Data<List<TeacherCardModel>>(new GetTeacherCardListHandler(ConfigBase.SchoolId, "").GetWithJWT()).Single(x => x.TeacherId == teacher);
            Assert.Equal(E_Card_Status.未发卡, row.CardStatus);
        }

        [Fact]
        public void AttendSetting_ShiftsLeaveTypesAndGroups()
        {
            string teacher = NewTeacher();
            WorkTimeModel shift;
            string groupId = NewGroupWithShift(teacher, out shift);
            Assert.Contains(Data<List<WorkTimeModel>>(new GetWorkTimeListHandler(ConfigBase.SchoolId).GetWithJWT()), x => x.Id == shift.Id && x.FirstStartWorkTime == "08:00");
            Assert.Equal(1, Data<List<AttendGrouplistModel>>(new GetAttendGroupListHandler(ConfigBase.SchoolId).GetWithJWT()).Single(x => x.Id == groupId).MemberCount);

            // 失效的班次不再供选择
            shift.IsValid = 0;
            // The status handler takes a list. The local shift already has IsValid = 0, so posting
            // it marks it invalid on the server.
            Assert.True(Done(new UpdateWorkTimeStatusHandler().PostWithJWT(new List<WorkTimeModel> { shift })));
            Assert.DoesNotContain(Data<List<DicModel>>(new GetWorkTimeListForFilterHandler(ConfigBase.SchoolId, false).GetWithJWT()), x => x.Id == shift.Id);

            var leaveType = new LeaveTypeModel { Id = Guid.NewGuid().ToString(), LeaveTypeName = "病假", IsPublic = 1, IsActived = 1, SchoolId = ConfigBase.SchoolId, AddDate = DateTime.Now };
            Assert.True(Done(new AddLeaveTypeHandler().PostWithJWT(leaveType)));
            // The expected Tag is the string "1", the same value given to IsPublic when the leave
            // type was created.
            Assert.Equal("1", Data<List<DicModel>>(new GetLeaveTypeForFilterHander(ConfigBase.SchoolId, false).GetWithJWT()).Single(x => x.Id == leaveType.Id).Tag);
            Assert.True(Done(new DelLeaveTypeHandler().PostWithJWT(leaveType.Id)));
            Assert.DoesNotContain(Data<List<LeaveTypeModel>>(new GetLeaveTypeListHandler(ConfigBase.SchoolId).GetWithJWT()), x => x.Id == leaveType.Id);
        }

        [Fact]
        public void ArrangeWorkTime_AutoByDaySkipsWeekend_AndClearRemovesIt()
        {
            string teacher = NewTeacher();
            WorkTimeModel shift;
            string groupId = NewGroupWithShift(teacher, out shift);
            AutoArrangeWeek(groupId);

            // A Func is used so each call re-queries, letting the same lookup be read before and
            // after clearing.
            Func<ArrangeTeacherlistModel> row = () => Data<List<ArrangeTeacherlistModel>>(new GetArrangeWorkTimeListHandler(ConfigBase.SchoolId, "", "", groupId, ConfigBase.UserId, "", Monday, Monday.AddDays(6)).GetWithJWT()).Single(x => x.TeacherId == teacher);
            var days = row().ArrangeWorkTimeList;
            // All seven dates come back. Only the five weekdays carry 白班, since the group does not
            // work on holidays.
            Assert.Equal(7, days.Count);
            Assert.Equal(5, days.Count(d => d.WorkTimeName == "白班"));

            Assert.True(Done(new DelArrangeWorkTimeHandler().PostWithJWT(new ClearArrangeWorkTimeModel { TeacherIds = new List<string> { teacher }, StartDate = Monday, EndDate = Monday.AddDays(6) })));
            // Clearing keeps a row for every day but leaves WorkTimeId null on each one.
            Assert.All(row().ArrangeWorkTimeList, d => Assert.Null(d.WorkTimeId));
        }

        [Fact]
        public void EveryDayAttend_LateManualSignAndLeave()
        {
            string teacher = NewTeacher();
            WorkTimeModel shift;
            AutoArrangeWeek(NewGroupWithShift(teacher, out shift));

            // A sign-in at 08:30 against the 08:00 FirstStartWorkTime is expected to return 迟到 as
            // an integer in Data.
            var sign = new AddTeacherSignModel { AdderId = ConfigBase.UserId, TeacherId = teacher, SignId = Guid.NewGuid().ToString(), SignTime = Monday.ToString("yyyy-MM-dd") + " 08:30", SignType = (int)E_Sign_Type.SignIn, TimeSlot = (int)E_Work_TimeSlot.One, WorkTimeName = "白班" };
            Assert.Equal((int)E_SignIn_Status.迟到, Convert.ToInt32(new SignTeacherHandler().PostWithJWT(sign).Data));

            // The leave covers Monday + 1 from 00:00 to 23:00 with LeaveDuration 1, and is checked
            // below through that day's AttendStatus.
            Assert.True(Done(new AddLeaveRecordHandler().PostWithJWT(new AddLeaveRecordModel { AdderId = ConfigBase.UserId, TeacherIds = new List<string> { teacher }, StartDate = Monday.AddDays(1), EndDate = Monday.AddDays(1).AddHours(23), LeaveDuration = 1, LeaveType = "事假", IsPublic = 0, Note = "" })));

            // A Func is used so each date gets its own query. Single requires exactly one row for
            // the teacher on that day.
            Func<DateTime, EveryDayAttendModel> day = d => Data<List<TeacherAttendModel>>(new GetAttendListByDayHandler(ConfigBase.SchoolId, "", "", "", "", "", ConfigBase.UserId, "", d).GetWithJWT()).Single(x => x.TeacherId == teacher).EveryDayAttend;
            Assert.Equal(E_SignIn_Status.迟到, day(Monday).FirstSign.SignInStatus);
            Assert.Equal("08:30", day(Monday).FirstSign.SignInTime);
            Assert.Equal(E_Attend_Status.请假, day(Monday.AddDays(1)).AttendStatus);
        }

        [Fact]
        public void Statistics_CountsLateLeaveAndManualRecords()
        {
            string teacher = NewTeacher();
            WorkTimeModel shift;
            string groupId = NewGroupWithShift(teacher, out shift);
            AutoArrangeWeek(groupId);
            // A 09:00 sign-in is an hour after the shift start. It accounts for the single
            // LaterNum below, and its response is not asserted.
            var sign = new AddTeacherSignModel { AdderId = ConfigBase.UserId, TeacherId = teacher, SignTime = Monday.ToString("yyyy-MM-dd") + " 09:00", SignType = (int)E_Sign_Type.SignIn, TimeSlot = (int)E_Work_TimeSlot.One };
            new SignTeacherHandler().PostWithJWT(sign);
            // Overtime is placed on Monday + 5, a weekend day without the shift, for 4 hours.
            Assert.True(Done(new AddOvertimeRecordHandler().PostWithJWT(new AddAttendRecordModel { AdderId = ConfigBase.UserId, TeacherIds = new List<string> { teacher }, StartDate = Monday.AddDays(5), EndDate = Monday.AddDays(5).AddHours(4), Duration = 4 })));

            // Filtering by groupId leaves only this test's teacher, so Single holds.
            var stat = Data<List<AttendStatisticsModel>>(new GetAttendStatisticsHandler(ConfigBase.SchoolId, "", "", groupId, ConfigBase.UserId, "", Monday, Monday.AddDays(6)).GetWithJWT()).Single();
            // There are 5 scheduled days, the weekdays, and only Monday has a sign, so
            // AttendDayNum is 1.
            Assert.Equal(5, stat.AttendTotalDayNum);
            Assert.Equal(1, stat.AttendDayNum);
            Assert.Equal(1, stat.LaterNum);
            Assert.Equal(1, stat.OvertimeNum);
            // One manual record is expected for the group over the filter.
            Assert.Equal(1, Convert.ToInt32(new GetManualRecordCountHandler(ConfigBase.SchoolId, "", "", groupId, ConfigBase.UserId, "").GetWithJWT().Data));
            Assert.Single(Data<List<AttendRecordModel>>(new GetOverTimeRecordListHandler(ConfigBase.SchoolId, "", "", groupId, ConfigBase.UserId, "", 1, 20).GetWithJWT()));

            var detail = Data<List<TeacherAttendDetailModel>>(new SelectedTeacherAttendDetailHandler().PostWithJWT(new FilterOptionModel { SchoolId = ConfigBase.SchoolId, TeacherIds = new List<string> { teacher }, StartDate = Monday, EndDate = Monday.AddDays(6) })).Single();
            // The assertion reads index 5 as the day carrying the overtime record, so it relies on
            // the list being ordered by date starting from Monday.
            Assert.Equal(7, detail.EveryDayAttendList.Count);
            Assert.Equal(E_Attend_Status.加班, detail.EveryDayAttendList[5].AttendStatus);
        }
    }
}
