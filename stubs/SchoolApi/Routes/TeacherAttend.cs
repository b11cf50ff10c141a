// 学校 Web API 的替身（stand-in）：/api/TeacherAttend 教师考勤（班次、请假类型、考勤组、排班、签到、记录、统计）、
// /api/TeacherCard 教师发卡，以及考勤页用到的 /api/Filter 下拉数据。签到状态、统计由所存的排班、签到和记录算出。
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SchoolApi.Routes
{
    public class TeacherAttendRoutes : IRoutes
    {
        class Group
        {
            public string Id, AttendGroupName;
            public int LoopRule;
            public bool IsWorkInHoliday;
            public JArray WorkTimeLoop = new JArray(), GroupLeader = new JArray();
        }

        /// <summary>
        /// 签到（TimeSlot 0/1/2 为第一、二、三次上下班，SignType 1 签到 2 签退）；AdderId 不空为补签
        /// </summary>
        class Sign
        {
            public string Id, TeacherId, Time, AdderId, Note, WorkTimeName;
            public DateTime Date, AddDate;
            public int TimeSlot, SignType;
        }

        /// <summary>
        /// 请假（Kind 1）、加班（2）、出差（3），与 E_Attend_Status 同值
        /// </summary>
        class Record
        {
            public string Id, TeacherId, LeaveType, Note, AdderId;
            public int Kind, IsPublic;
            public double Duration;
            public DateTime StartDate, EndDate, AddDate;
        }

        class Card
        {
            public string TeacherId, CardNo;
            public DateTime AddDate;
        }

        static readonly ConditionalWeakTable<Store, TeacherAttendRoutes> all = new ConditionalWeakTable<Store, TeacherAttendRoutes>();
        static readonly string[] slots = { "First", "Second", "Third" };

        Store db;
        BaseInfo data;
        readonly List<JObject> workTimes = new List<JObject>();
        readonly List<JObject> leaveTypes = new List<JObject>();
        readonly List<Group> groups = new List<Group>();
        readonly Dictionary<string, string> groupOf = new Dictionary<string, string>();
        readonly Dictionary<string, string> arranged = new Dictionary<string, string>();
        readonly List<Sign> signs = new List<Sign>();
        readonly List<Record> records = new List<Record>();
        readonly List<Card> cards = new List<Card>();

        /// <summary>
        /// 绑在教师身上的卡号（StudentCard 的卡状态、解绑也要看它）
        /// </summary>
        public static List<string> TeacherCardsOf(Store db)
        {
            TeacherAttendRoutes t;
            return all.TryGetValue(db, out t) ? t.cards.Select(c => c.CardNo).ToList() : new List<string>();
        }

        public void Register(ApiServer api)
        {
            db = api.Store;
            data = BaseInfo.Of(db);
            all.Add(db, this);
            const string p = "/api/TeacherAttend/";
            // 班次
            api.Add(p + "GetWorkTimeList", r => ApiReply.Ok(workTimes));
            api.Add(p + "AddWorkTime", r => ApiReply.Ok(AddTo(workTimes, r.Json())));
            api.Add(p + "UpdateWorkTime", r => ApiReply.Ok(Replace(workTimes, r.Json())));
            api.Add(p + "UpdateWorkTimeStatus", r => ApiReply.Ok(SetField(workTimes, JArray.Parse(r.Body), "IsValid")));
            api.Add(p + "DelWorkTime", r => ApiReply.Ok(workTimes.RemoveAll(x => (string)x["Id"] == Str(r)) > 0));
            api.Add("/api/Filter/GetWorkTimeListForFilter", r => ApiReply.Ok(Dic(r, workTimes.Where(x => (int)x["IsValid"] == 1).Select(x => new { Id = (string)x["Id"], DicName = (string)x["WorkTimeName"] }))));
            // 请假类型
            api.Add(p + "GetLeaveTypeList", r => ApiReply.Ok(leaveTypes));
            api.Add(p + "AddLeaveType", r => ApiReply.Ok(AddTo(leaveTypes, r.Json())));
            api.Add(p + "UpdateLeaveTypeStatus", r => ApiReply.Ok(SetField(leaveTypes, new JArray(r.Json()), "IsActived")));
            api.Add(p + "DelLeaveType", r => ApiReply.Ok(leaveTypes.RemoveAll(x => (string)x["Id"] == Str(r)) > 0));
            api.Add("/api/Filter/GetLeaveTypeForFilter", r => ApiReply.Ok(Dic(r, leaveTypes.Where(x => (int)x["IsActived"] == 1).Select(x => new { Id = (string)x["Id"], DicName = (string)x["LeaveTypeName"], Tag = ((int)x["IsPublic"]).ToString() }))));
            // 考勤组
            api.Add(p + "GetAttendGroupList", r => ApiReply.Ok(groups.Select(g => new
            {
                g.Id, g.AttendGroupName, MemberCount = Members(g.Id).Count, g.LoopRule,
                IsWorkInHoliday = g.IsWorkInHoliday ? "是" : "否",
                WorkTimeLoop = string.Join("、", g.WorkTimeLoop.Select(x => (string)x["DicName"])),
                GroupLeader = string.Join("、", g.GroupLeader.Select(x => (string)x["DicName"]))
            }).ToList()));
            api.Add(p + "AddAttendGroup", r => ApiReply.Ok(SaveGroup(r.Json(), true)));
            api.Add(p + "UpdateAttendGroup", r => ApiReply.Ok(SaveGroup(r.Json(), false)));
            api.Add(p + "GetAttendGroupForUpdate", r => ApiReply.Ok(groups.FirstOrDefault(g => g.Id == r["id"])));
            api.Add(p + "DelAttendGroup", r => ApiReply.Ok(DelGroup(Str(r))));
            api.Add(p + "GetAttendGroupMemberList", r => ApiReply.Ok(Members(r["attendGroupId"]).Select(TeacherModel).ToList()));
            api.Add(p + "UpdateTeacherAttendGroup", r => ApiReply.Ok(Join(r.Json(), (string)r.Json()["AttendGroupId"])));
            api.Add(p + "DelTeacherFromAttendGroup", r => ApiReply.Ok(Join(r.Json(), null)));
            api.Add("/api/Filter/GetAttendGroupListForFilter", r => ApiReply.Ok(Dic(r, groups.Select(g => new { g.Id, DicName = g.AttendGroupName }))));
            // 教师
            api.Add(p + "GetFilterTeacherList", r => ApiReply.Ok(Teachers(r).Select(TeacherModel).ToList()));
            api.Add(p + "GetTeacherListForSelect", r => ApiReply.Ok(Active().Select(a => new { a.Id, DicName = a.TeacherName }).ToList()));
            api.Add("/api/Filter/GetTeacherListForFilter", r => ApiReply.Ok(Active().Select(a => new { a.Id, DicName = a.TeacherName }).ToList()));
            api.Add("/api/Filter/GetDepartmentListForFilter", r => ApiReply.Ok(Dic(r, db.Departments.Select(d => new { d.Id, DicName = d.DepartmentName }))));
            // 排班
            api.Add(p + "GetArrangeWorkTimeList", GetArrangeWorkTimeList);
            api.Add(p + "ArrangeWorkTime", r => ApiReply.Ok(Arrange(JArray.Parse(r.Body))));
            api.Add(p + "AutoArrangeWorkTime", AutoArrange);
            api.Add(p + "UpdateTeacherAttend", r => ApiReply.Ok(groups.Any(g => g.Id == (string)r.Json()["AttendGroupId"])));
            api.Add(p + "DelArrangeWorkTime", DelArrange);
            // 每日考勤、签到、记录
            api.Add(p + "GetAttendListByDay", GetAttendListByDay);
            api.Add(p + "SignTeacher", SignTeacher);
            api.Add(p + "AddLeaveRecord", r => ApiReply.Ok(AddRecord(r.Json(), 1)));
            api.Add(p + "AddOvertimeRecord", r => ApiReply.Ok(AddRecord(r.Json(), 2)));
            api.Add(p + "AddTravelRecord", r => ApiReply.Ok(AddRecord(r.Json(), 3)));
            api.Add(p + "GetManualRecordCount", r => ApiReply.Ok(ManualSigns(r).Count));
            api.Add(p + "GetManualRecordList", r => ApiReply.Ok(r.Page(ManualSigns(r)).Select(ManualModel).ToList()));
            api.Add(p + "DelManualRecord", r => ApiReply.Ok(signs.RemoveAll(s => s.Id == Str(r)) > 0));
            foreach (var kind in new[] { new { Name = "Leave", Kind = 1 }, new { Name = "OverTime", Kind = 2 }, new { Name = "Travel", Kind = 3 } })
            {
                int k = kind.Kind;
                api.Add(p + "Get" + kind.Name + "RecordCount", r => ApiReply.Ok(Records(r, k).Count));
                api.Add(p + "Get" + kind.Name + "RecordList", r => ApiReply.Ok(r.Page(Records(r, k)).Select(RecordModel).ToList()));
                api.Add(p + "Del" + kind.Name + "Record", r => ApiReply.Ok(records.RemoveAll(x => x.Id == Str(r) && x.Kind == k) > 0));
            }
            // 统计
            api.Add(p + "GetAttendStatistics", GetAttendStatistics);
            api.Add(p + "GetTeacherAttendDetail", r => ApiReply.Ok(Detail(r["teacherId"], Date(r["startDate"]), Date(r["endDate"]))));
            api.Add(p + "SelectedTeacherAttendDetail", r =>
            {
                var o = r.Json();
                return ApiReply.Ok(o["TeacherIds"].Select(x => Detail((string)x, (DateTime)o["StartDate"], (DateTime)o["EndDate"])).ToList());
            });
            // 教师发卡
            api.Add("/api/TeacherCard/GetTeacherCardList", r => ApiReply.Ok(Active().Where(a => string.IsNullOrWhiteSpace(r["searchContent"]) || a.TeacherName.Contains(r["searchContent"]) || (a.Phone ?? "").Contains(r["searchContent"])).Select(CardModel).ToList()));
            api.Add("/api/TeacherCard/GetTeacherCardByCardNo", r => ApiReply.Ok(cards.Where(c => c.CardNo == r["cardNo"]).Select(c => CardModel(db.Accounts.First(a => a.Id == c.TeacherId))).FirstOrDefault()));
            api.Add("/api/TeacherCard/BindTeacherCard", BindTeacherCard);
            api.Add("/api/TeacherCard/UnBindTeacherCard", r => ApiReply.Ok(cards.RemoveAll(c => c.CardNo == Str(r)) > 0));
        }

        #region 公用
        static string Str(ApiRequest r)
        {
            return JsonConvert.DeserializeObject<string>(r.Body);
        }

        static DateTime Date(string s)
        {
            return DateTime.Parse(s).Date;
        }

        /// <summary>
        /// isContainAll 为 True 时前面加一项“全部”（Id 为空）
        /// </summary>
        static List<object> Dic(ApiRequest r, IEnumerable<object> items)
        {
            var list = items.ToList();
            if (string.Equals(r["isContainAll"], "True", StringComparison.OrdinalIgnoreCase)) list.Insert(0, new { Id = "", DicName = "全部", Tag = "" });
            return list;
        }

        static bool AddTo(List<JObject> list, JObject o)
        {
            if (string.IsNullOrEmpty((string)o["Id"])) o["Id"] = Store.NewId();
            if (o["AddDate"] == null || o["AddDate"].Type == JTokenType.Null) o["AddDate"] = DateTime.Now;
            list.Insert(0, o);
            return true;
        }

        static bool Replace(List<JObject> list, JObject o)
        {
            int i = list.FindIndex(x => (string)x["Id"] == (string)o["Id"]);
            if (i < 0) return false;
            list[i] = o;
            return true;
        }

        static bool SetField(List<JObject> list, JArray items, string field)
        {
            var found = items.Select(o => list.FirstOrDefault(x => (string)x["Id"] == (string)o["Id"])).ToList();
            if (found.Count == 0 || found.Any(x => x == null)) return false;
            for (int i = 0; i < found.Count; i++) found[i][field] = items[i][field];
            return true;
        }

        List<Account> Active()
        {
            return db.Accounts.Where(a => data.TeacherOf(a).Status == 0).ToList();
        }

        string ClassNameOf(string teacherId)
        {
            return string.Join("、", data.CurrentClassesOf(teacherId).Select(x => data.ClassOf(x.ClassId)).Where(c => c != null).Select(c => c.Name));
        }

        Group GroupOf(string teacherId)
        {
            string id;
            return groupOf.TryGetValue(teacherId, out id) ? groups.FirstOrDefault(g => g.Id == id) : null;
        }

        string GroupNameOf(string teacherId)
        {
            var g = GroupOf(teacherId);
            return g == null ? "无" : g.AttendGroupName;
        }

        List<Account> Members(string groupId)
        {
            return Active().Where(a => GroupOf(a.Id) != null && GroupOf(a.Id).Id == groupId).ToList();
        }

        /// <summary>
        /// 按部门、班级、考勤组、姓名筛选教师（空为不限）
        /// </summary>
        List<Account> Teachers(ApiRequest r)
        {
            string dep = r["departmentId"], cls = r["classId"], grp = r["attendGroupId"], key = r["searchKey"];
            return Active().Where(a => (string.IsNullOrEmpty(dep) || a.DepartmentId == dep)
                && (string.IsNullOrEmpty(cls) || data.TeacherClasses.Any(x => x.TeacherId == a.Id && x.ClassId == cls && x.EndDate == null))
                && (string.IsNullOrEmpty(grp) || (GroupOf(a.Id) != null && GroupOf(a.Id).Id == grp))
                && (string.IsNullOrWhiteSpace(key) || a.TeacherName.Contains(key.Trim()))).ToList();
        }

        object TeacherModel(Account a)
        {
            return new { a.Id, a.TeacherName, ClassName = ClassNameOf(a.Id), AttendGroupName = GroupNameOf(a.Id), TelPhoneNumber = a.Phone, a.Sex };
        }
        #endregion

        #region 考勤组
        bool SaveGroup(JObject o, bool isNew)
        {
            var g = isNew ? new Group { Id = string.IsNullOrEmpty((string)o["Id"]) ? Store.NewId() : (string)o["Id"] } : groups.FirstOrDefault(x => x.Id == (string)o["Id"]);
            if (g == null || string.IsNullOrWhiteSpace((string)o["AttendGroupName"])) return false;
            g.AttendGroupName = (string)o["AttendGroupName"];
            g.LoopRule = (int)o["LoopRule"];
            g.IsWorkInHoliday = (bool)o["IsWorkInHoliday"];
            g.WorkTimeLoop = o["WorkTimeLoop"] as JArray ?? new JArray();
            g.GroupLeader = o["GroupLeader"] as JArray ?? new JArray();
            if (isNew) groups.Add(g);
            return true;
        }

        bool DelGroup(string id)
        {
            foreach (var k in groupOf.Where(x => x.Value == id).Select(x => x.Key).ToList()) groupOf.Remove(k);
            return groups.RemoveAll(g => g.Id == id) > 0;
        }

        /// <summary>
        /// 把教师编入考勤组；groupId 为空（“不分组”）或 null 时移出
        /// </summary>
        bool Join(JObject o, string groupId)
        {
            if (!string.IsNullOrEmpty(groupId) && !groups.Any(g => g.Id == groupId)) return false;
            foreach (string id in o["TeacherIds"])
            {
                if (string.IsNullOrEmpty(groupId)) groupOf.Remove(id);
                else groupOf[id] = groupId;
            }
            return true;
        }
        #endregion

        #region 排班
        static string Key(string teacherId, DateTime date)
        {
            return teacherId + "|" + date.ToString("yyyy-MM-dd");
        }

        JObject WorkTimeOn(string teacherId, DateTime date)
        {
            string id;
            return arranged.TryGetValue(Key(teacherId, date), out id) ? workTimes.FirstOrDefault(x => (string)x["Id"] == id) : null;
        }

        ApiReply GetArrangeWorkTimeList(ApiRequest r)
        {
            DateTime start = Date(r["startDate"]), end = Date(r["endDate"]);
            return ApiReply.Ok(Teachers(r).Select(a =>
            {
                var g = GroupOf(a.Id);
                var days = new List<object>();
                for (var d = start; d <= end; d = d.AddDays(1))
                {
                    var wt = WorkTimeOn(a.Id, d);
                    days.Add(new { WorkDate = d, ArrangeWorkTimeId = wt == null ? null : Key(a.Id, d), ArrangeWorkTimeStatus = wt == null ? 0 : 1, WorkTimeId = wt == null ? null : (string)wt["Id"], WorkTimeName = wt == null ? null : (string)wt["WorkTimeName"] });
                }
                return new { TeacherId = a.Id, data.TeacherOf(a).GrowingNo, a.TeacherName, AttendGroupName = GroupNameOf(a.Id), ClassName = ClassNameOf(a.Id), LoopWorkTimes = g == null ? new JArray() : g.WorkTimeLoop, ArrangeWorkTimeList = days };
            }).ToList());
        }

        /// <summary>
        /// 手动排班：WorkTimeId 为空则清掉那天的班
        /// </summary>
        bool Arrange(JArray items)
        {
            foreach (var o in items)
            {
                string key = Key((string)o["TeacherId"], ((DateTime)o["WorkDate"]).Date), wt = (string)o["WorkTimeId"];
                if (string.IsNullOrEmpty(wt)) arranged.Remove(key);
                else arranged[key] = wt;
            }
            return items.Count > 0;
        }

        /// <summary>
        /// 按考勤组的循环班次给组员排班：按天循环每天换下一个班次，按周循环每周换一个；不在节假日上班的组周六周日不排
        /// </summary>
        ApiReply AutoArrange(ApiRequest r)
        {
            var o = r.Json();
            var g = groups.FirstOrDefault(x => x.Id == (string)o["AttendGroupId"]);
            if (g == null || g.WorkTimeLoop.Count == 0) return ApiReply.Ok(false);
            DateTime start = ((DateTime)o["StartDate"]).Date, end = ((DateTime)o["EndDate"]).Date;
            int n = 0;
            for (var d = start; d <= end; d = d.AddDays(1))
            {
                if (!g.IsWorkInHoliday && HolidayRoutes.IsOffDay(db, d, 1)) continue;
                int i = g.LoopRule == 0 ? n++ : (d - start).Days / 7;
                foreach (var a in Members(g.Id)) arranged[Key(a.Id, d)] = (string)g.WorkTimeLoop[i % g.WorkTimeLoop.Count]["Id"];
            }
            return ApiReply.Ok(true);
        }

        ApiReply DelArrange(ApiRequest r)
        {
            var o = r.Json();
            DateTime start = ((DateTime)o["StartDate"]).Date, end = ((DateTime)o["EndDate"]).Date;
            foreach (string id in o["TeacherIds"])
                for (var d = start; d <= end; d = d.AddDays(1)) arranged.Remove(Key(id, d));
            return ApiReply.Ok(true);
        }
        #endregion

        #region 签到与每日考勤
        Record RecordOn(string teacherId, DateTime date)
        {
            return records.Where(x => x.TeacherId == teacherId && x.StartDate.Date <= date && x.EndDate.Date >= date).OrderBy(x => x.Kind).FirstOrDefault();
        }

        /// <summary>
        /// 一次签到的状态：签到晚于上班时间为迟到（2），签退早于下班时间为早退（2），否则正常（1）；无班次算正常
        /// </summary>
        static int StatusOf(JObject wt, int slot, int signType, string time)
        {
            if (wt == null) return 1;
            string bound = (string)wt[slots[slot] + (signType == 1 ? "StartWorkTime" : "EndWorkTime")];
            if (string.IsNullOrEmpty(bound)) return 1;
            int c = string.CompareOrdinal(time, bound);
            return signType == 1 ? (c > 0 ? 2 : 1) : (c < 0 ? 2 : 1);
        }

        object SignModel(string teacherId, DateTime date, JObject wt, int slot)
        {
            Func<int, Sign> last = t => signs.Where(s => s.TeacherId == teacherId && s.Date == date && s.TimeSlot == slot && s.SignType == t).OrderBy(s => s.Time).LastOrDefault();
            Sign i = last(1), o = last(2);
            return new
            {
                SignInTime = i == null ? null : i.Time, SignInStatus = i == null ? 0 : StatusOf(wt, slot, 1, i.Time),
                SignOutTime = o == null ? null : o.Time, SignOutStatus = o == null ? 0 : StatusOf(wt, slot, 2, o.Time)
            };
        }

        JObject DayOf(string teacherId, DateTime date)
        {
            var wt = WorkTimeOn(teacherId, date);
            var rec = RecordOn(teacherId, date);
            var day = JObject.FromObject(new
            {
                ArrangeWorkTimeId = wt == null ? null : Key(teacherId, date), WorkTimeId = wt == null ? null : (string)wt["Id"], WorkDate = date,
                WorkTimeName = wt == null ? null : (string)wt["WorkTimeName"], AttendStatus = rec == null ? 0 : rec.Kind,
                FirstSign = SignModel(teacherId, date, wt, 0), SecondSign = SignModel(teacherId, date, wt, 1), ThirdSign = SignModel(teacherId, date, wt, 2),
                SignTimeCount = wt == null ? 0 : (int)wt["SignCount"],
                SignTimes = string.Join(" ", signs.Where(s => s.TeacherId == teacherId && s.Date == date).OrderBy(s => s.Time).Select(s => s.Time))
            });
            foreach (var s in slots)
            {
                day[s + "StartTime"] = wt == null ? null : wt[s + "StartWorkTime"];
                day[s + "EndTime"] = wt == null ? null : wt[s + "EndWorkTime"];
            }
            if (rec != null)
            {
                string prefix = rec.Kind == 1 ? "Leave" : rec.Kind == 2 ? "Overtime" : "Travel";
                day[prefix + "StartDate"] = rec.StartDate.ToString("yyyy-MM-dd HH:mm");
                day[prefix + "EndDate"] = rec.EndDate.ToString("yyyy-MM-dd HH:mm");
                day[prefix + "Duration"] = rec.Duration;
                if (rec.Kind == 1) day["LeaveType"] = rec.LeaveType;
            }
            return day;
        }

        ApiReply GetAttendListByDay(ApiRequest r)
        {
            DateTime date = Date(r["date"]);
            string wt = r["workTimeId"], status = r["status"];
            return ApiReply.Ok(Teachers(r).Select(a => new { a, day = DayOf(a.Id, date) })
                .Where(x => (string.IsNullOrEmpty(wt) || (string)x.day["WorkTimeId"] == wt) && (string.IsNullOrEmpty(status) || (string)x.day["AttendStatus"] == status))
                .Select(x => new { TeacherId = x.a.Id, x.a.TeacherName, ClassName = ClassNameOf(x.a.Id), AttendGroupName = GroupNameOf(x.a.Id), EveryDayAttend = x.day }).ToList());
        }

        /// <summary>
        /// 补签：答复这次签到/签退的状态（1 正常 2 迟到/早退）
        /// </summary>
        ApiReply SignTeacher(ApiRequest r)
        {
            var o = r.Json();
            DateTime time;
            if (!DateTime.TryParse((string)o["SignTime"], out time) || db.Accounts.All(a => a.Id != (string)o["TeacherId"])) return ApiReply.Ok(-1);
            var s = new Sign
            {
                Id = string.IsNullOrEmpty((string)o["SignId"]) ? Store.NewId() : (string)o["SignId"], TeacherId = (string)o["TeacherId"],
                Date = time.Date, Time = time.ToString("HH:mm"), SignType = (int)o["SignType"], TimeSlot = (int)o["TimeSlot"],
                AdderId = (string)o["AdderId"], Note = (string)o["Note"], WorkTimeName = (string)o["WorkTimeName"], AddDate = DateTime.Now
            };
            signs.Add(s);
            return ApiReply.Ok(StatusOf(WorkTimeOn(s.TeacherId, s.Date), s.TimeSlot, s.SignType, s.Time));
        }

        /// <summary>
        /// 请假记录的时长为 LeaveDuration，加班、出差为 Duration
        /// </summary>
        bool AddRecord(JObject o, int kind)
        {
            var ids = o["TeacherIds"] == null ? new List<string>() : o["TeacherIds"].Select(x => (string)x).ToList();
            DateTime start = (DateTime)o["StartDate"], end = (DateTime)o["EndDate"];
            if (ids.Count == 0 || end < start) return false;
            foreach (var id in ids)
                records.Add(new Record
                {
                    Id = Store.NewId(), TeacherId = id, Kind = kind, StartDate = start, EndDate = end, AddDate = DateTime.Now,
                    Duration = (double)(kind == 1 ? o["LeaveDuration"] : o["Duration"]), LeaveType = (string)o["LeaveType"],
                    IsPublic = o["IsPublic"] == null ? 0 : (int)o["IsPublic"], Note = (string)o["Note"], AdderId = (string)o["AdderId"]
                });
            return true;
        }

        string NameOf(string accountId)
        {
            var a = db.FindAccount(accountId);
            return a == null ? "" : a.TeacherName;
        }

        List<Sign> ManualSigns(ApiRequest r)
        {
            var ids = new HashSet<string>(Teachers(r).Select(a => a.Id));
            return signs.Where(s => !string.IsNullOrEmpty(s.AdderId) && ids.Contains(s.TeacherId)).OrderByDescending(s => s.AddDate).ToList();
        }

        object ManualModel(Sign s)
        {
            return new
            {
                RecordId = s.Id, TeacherName = NameOf(s.TeacherId), ClassName = ClassNameOf(s.TeacherId), AttendGroupName = GroupNameOf(s.TeacherId), s.WorkTimeName,
                WorkDate = s.Date, SignTime = s.Time, s.AddDate, AdderName = NameOf(s.AdderId), SignType = s.SignType == 1 ? "签到" : "签退", s.Note
            };
        }

        List<Record> Records(ApiRequest r, int kind)
        {
            var ids = new HashSet<string>(Teachers(r).Select(a => a.Id));
            return records.Where(x => x.Kind == kind && ids.Contains(x.TeacherId)).OrderByDescending(x => x.AddDate).ToList();
        }

        object RecordModel(Record x)
        {
            return new
            {
                RecordId = x.Id, TeacherName = NameOf(x.TeacherId), ClassName = ClassNameOf(x.TeacherId), AttendGroupName = GroupNameOf(x.TeacherId), x.LeaveType,
                LeaveDuration = x.Duration, x.Duration, x.StartDate, x.EndDate, x.Note, AdderName = NameOf(x.AdderId), x.AddDate, IsPublic = x.IsPublic == 1 ? "是" : "否"
            };
        }
        #endregion

        #region 统计
        /// <summary>
        /// 区间内每位教师：应出勤为排了班的天数，实出勤为有签到的天数；迟到、早退为次数；请假按公假/事假、加班、出差为天数
        /// </summary>
        ApiReply GetAttendStatistics(ApiRequest r)
        {
            DateTime start = Date(r["startDate"]), end = Date(r["endDate"]);
            return ApiReply.Ok(Teachers(r).Select(a =>
            {
                double total = 0, attend = 0, late = 0, early = 0, priv = 0, pub = 0, travel = 0, overtime = 0;
                for (var d = start; d <= end; d = d.AddDays(1))
                {
                    var day = DayOf(a.Id, d);
                    var rec = RecordOn(a.Id, d);
                    if (day["WorkTimeId"].Type != JTokenType.Null) total++;
                    if (signs.Any(s => s.TeacherId == a.Id && s.Date == d)) attend++;
                    foreach (var s in slots)
                    {
                        if ((int)day[s + "Sign"]["SignInStatus"] == 2) late++;
                        if ((int)day[s + "Sign"]["SignOutStatus"] == 2) early++;
                    }
                    if (rec != null && rec.Kind == 1 && rec.IsPublic == 1) pub++;
                    if (rec != null && rec.Kind == 1 && rec.IsPublic != 1) priv++;
                    if (rec != null && rec.Kind == 2) overtime++;
                    if (rec != null && rec.Kind == 3) travel++;
                }
                return new
                {
                    TeacherId = a.Id, a.TeacherName, ClassName = ClassNameOf(a.Id), AttendGroupName = GroupNameOf(a.Id), AttendTotalDayNum = total, AttendDayNum = attend,
                    LaterNum = late, EarlyNum = early, PrivateLeaveNum = priv, PublicLeaveNum = pub, TravelNum = travel, OvertimeNum = overtime,
                    AttendRate = total == 0 ? 0 : Math.Round(attend / total, 2)
                };
            }).ToList());
        }

        object Detail(string teacherId, DateTime start, DateTime end)
        {
            var days = new List<JObject>();
            for (var d = start.Date; d <= end.Date; d = d.AddDays(1)) days.Add(DayOf(teacherId, d));
            return new { TeacherName = NameOf(teacherId), AttendGroupName = GroupNameOf(teacherId), DateRange = start.ToString("yyyy-MM-dd") + "至" + end.ToString("yyyy-MM-dd"), EveryDayAttendList = days };
        }
        #endregion

        #region 教师发卡
        /// <summary>
        /// TeacherCardModel：CardStatus 1 正常（有卡），2 未发卡
        /// </summary>
        object CardModel(Account a)
        {
            var c = cards.FirstOrDefault(x => x.TeacherId == a.Id);
            return new
            {
                data.TeacherOf(a).GrowingNo, TeacherId = a.Id, a.TeacherName, a.HeadPhoto, RoleName = db.Roles.Where(x => x.Id == a.RoleId).Select(x => x.RoleName).FirstOrDefault(),
                ClassName = ClassNameOf(a.Id), a.Phone, CardId = c == null ? null : a.Id, CardNo = c == null ? null : c.CardNo,
                AddDate = c == null ? (DateTime?)null : c.AddDate, CardStatus = c == null ? 2 : 1
            };
        }

        /// <summary>
        /// 已绑在教师或幼儿关系人上的卡不能再绑（答复 false）；教师原有的卡被换下
        /// </summary>
        ApiReply BindTeacherCard(ApiRequest r)
        {
            var o = r.Json();
            string teacherId = (string)o["teacherId"], cardNo = (string)o["cardNo"];
            if (string.IsNullOrWhiteSpace(cardNo) || db.Accounts.All(a => a.Id != teacherId) || cards.Any(c => c.CardNo == cardNo) || data.Relations.Any(x => x.CardNo == cardNo))
                return ApiReply.Ok(false);
            cards.RemoveAll(c => c.TeacherId == teacherId);
            cards.Add(new Card { TeacherId = teacherId, CardNo = cardNo, AddDate = DateTime.Now });
            return ApiReply.Ok(true);
        }
        #endregion
    }
}
