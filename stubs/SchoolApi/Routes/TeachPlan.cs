// 学校 Web API 的替身（stand-in）：/api/TeachPlan 周计划（教学周、来源、年级、活动类型、目标、主题、活动、审阅与引用）、
// 活动详情（教学笔记与评分、教学记录、儿童观察）、活动统计（各领域的活动数）、使用统计（教师的活动方案、记录、观察与文章数），
// 以及 /api/Filter/GetArchivesTypeListForFilter。班级的周计划、教学记录与笔记、儿童观察和教师文章由手机端添加，这里放在
// TeachPlanData.Of(db) 中。
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SchoolApi.Routes
{
    /// <summary>
    /// 一周的计划：年级的（ClassId 为空，保存后 Status 3）或班级的（Status 2 已制作，3 已审阅）
    /// </summary>
    public class TeachWeek
    {
        public string Id, SchoolId, GradeId, ClassId, WeekName, SemesterId, ThemeId, TeacherId, VerifierId;
        public DateTime StartDate, EndDate;
        public int OrderNum, Status;
    }

    /// <summary>
    /// ActivityTypeModel：周计划中的一个活动类型（时间段），FieldList 为所属领域（AppraiseFieldModel）
    /// </summary>
    public class WeekType
    {
        public string Id, WeekId, TypeName, StartTime, EndTime;
        public int IsMerge;
        public JArray FieldList;
    }

    /// <summary>
    /// GoalModel：周目标，ObjectId 为周
    /// </summary>
    public class WeekGoal
    {
        public string Id, Name, Intro, ObjectId;
        public int OrderNum;
        public JArray GuideTargetList;
    }

    /// <summary>
    /// AddPlanToWeekModel：周计划中的一个活动
    /// </summary>
    public class WeekActivity
    {
        public string Id, WeekId, ActivityTypeId, ActivityName, Intro, GradeId, AdderId, LastModifier, CoursewareId;
        public DateTime ActivityDate, AddDate;
        public bool IsWholeWeek;
    }

    /// <summary>
    /// 教学记录（手机端发的，PhotoList、VideoList 为 PubPhotoModel、PubVideoModel）
    /// </summary>
    public class TeachRecord
    {
        public string Id, WeekActivityId, ClassId, SenderId, Intro, Note;
        public DateTime AddDate;
        public JArray PhotoList = new JArray(), VideoList = new JArray();
    }

    /// <summary>
    /// 班级教师对一个活动的教学笔记；ScoreId 不为空即已评分
    /// </summary>
    public class TeachNote
    {
        public string Id, WeekActivityId, TeacherId, Content, ScoreId, ScoreContent, VerifierId;
        public int Score;
    }

    /// <summary>
    /// 一条教学记录中对一个幼儿的一项评价（LevelModel）
    /// </summary>
    public class StudentAppraise
    {
        public string RecordId, StudentId, Id, LevelName, FieldId, AppraiseItemId;
        public int Level;
    }

    public class ArchivesType
    {
        public string Id, SchoolId, TypeName;
    }

    /// <summary>
    /// 教师的一篇文章及其得分
    /// </summary>
    public class Article
    {
        public string Id, TypeId, TeacherId;
        public DateTime AddDate;
        public double Score;
    }

    public class TeachPlanData
    {
        static readonly ConditionalWeakTable<Store, TeachPlanData> all = new ConditionalWeakTable<Store, TeachPlanData>();

        public readonly List<TeachWeek> Weeks = new List<TeachWeek>();
        public readonly List<WeekType> Types = new List<WeekType>();
        public readonly List<WeekGoal> Goals = new List<WeekGoal>();
        public readonly List<WeekActivity> Activities = new List<WeekActivity>();
        public readonly List<JObject> TypeNames = new List<JObject>();
        public readonly List<TeachRecord> Records = new List<TeachRecord>();
        public readonly List<TeachNote> Notes = new List<TeachNote>();
        public readonly List<StudentAppraise> Appraisals = new List<StudentAppraise>();
        public readonly List<ArchivesType> ArticleTypes = new List<ArchivesType>();
        public readonly List<Article> Articles = new List<Article>();

        public static TeachPlanData Of(Store db)
        {
            return all.GetValue(db, s => new TeachPlanData());
        }
    }

    public class TeachPlanRoutes : IRoutes
    {
        Store db;
        BaseInfo info;
        TeachPlanData data;

        public void Register(ApiServer api)
        {
            db = api.Store;
            info = BaseInfo.Of(db);
            data = TeachPlanData.Of(db);
            const string p = "/api/TeachPlan/";
            api.Add(p + "GetTeachWeekListForSelect", r => ApiReply.Ok(WeekList()));
            // 只有本园的计划一个来源（Tag 3：可看年级或班级的计划）
            api.Add(p + "GetSourceList", r => ApiReply.Ok(new[] { new { Id = r["schoolId"], DicName = "本园计划", Tag = "3" } }));
            api.Add(p + "GetTeachPlanGrade", r => ApiReply.Ok(info.Grades.Where(g => g.YearId == db.School.CurrentYearId).OrderBy(g => g.Level)
                .Select(g => new { g.Id, DicName = g.Name, Tag = g.Level.ToString() }).ToList()));
            api.Add(p + "GetTeachWeekInfo", GetTeachWeekInfo);
            api.Add(p + "AddTeachWeek", AddTeachWeek);
            api.Add(p + "AddActivityType", AddActivityType);
            api.Add(p + "GetActivityTypeListForSelect", r => ApiReply.Ok(data.TypeNames.Where(t => (string)t["Tag"] == r["schoolId"]).ToList()));
            api.Add(p + "AddWeekActivityType", AddWeekActivityType);
            api.Add(p + "UpdateWeekActivityType", UpdateWeekActivityType);
            api.Add(p + "DelWeekActivityType", DelWeekActivityType);
            api.Add(p + "SetWeekTheme", SetWeekTheme);
            api.Add(p + "DelWeekTheme", r => ApiReply.Ok(SetTheme(JsonConvert.DeserializeObject<string>(r.Body), null)));
            api.Add(p + "AddWeekGoal", AddWeekGoal);
            api.Add(p + "UpdateWeekGoal", UpdateWeekGoal);
            api.Add(p + "DelWeekGoal", r => ApiReply.Ok(data.Goals.RemoveAll(g => g.Id == JsonConvert.DeserializeObject<string>(r.Body)) > 0));
            api.Add(p + "AddPlanToWeek", AddPlanToWeek);
            api.Add(p + "GetActivityList", r => ApiReply.Ok(ActivitiesOf(r["weekId"])));
            api.Add(p + "GetActivityListForSelect", GetActivityListForSelect);
            api.Add(p + "UpdateActivity", UpdateActivity);
            api.Add(p + "UpdateActivityTime", UpdateActivityTime);
            api.Add(p + "DelWeekPlan", r => ApiReply.Ok(data.Activities.RemoveAll(a => a.Id == JsonConvert.DeserializeObject<string>(r.Body)) > 0));
            api.Add(p + "VerifyWeekPlan", VerifyWeekPlan);
            api.Add(p + "UseWeekPlanToGrade", UseWeekPlanToGrade);
            api.Add(p + "GetWeekActivityInfo", GetWeekActivityInfo);
            api.Add(p + "GetActivityRecordList", GetActivityRecordList);
            api.Add(p + "GetAppraiseStudentList", GetAppraiseStudentList);
            api.Add(p + "AddTeachNoteScore", AddTeachNoteScore);
            api.Add(p + "DelTeachNoteScore", DelTeachNoteScore);
            api.Add(p + "GetActivityStatisticsByYear", r => ApiReply.Ok(info.Grades.Where(g => g.YearId == r["yearId"]).OrderBy(g => g.Level)
                .Select(g => new { GradeId = g.Id, GradeName = g.Name, FieldStatistics = FieldCounts(g.Id) }).ToList()));
            api.Add(p + "GetAllActivityStatistics", GetAllActivityStatistics);
            api.Add(p + "GetTeacherUseStatisticsList", GetTeacherUseStatisticsList);
            api.Add("/api/Filter/GetArchivesTypeListForFilter", GetArchivesTypeListForFilter);
        }

        /// <summary>
        /// 学校的文章类型，isContainAll 时前面加“全部”（Id 为空）
        /// </summary>
        ApiReply GetArchivesTypeListForFilter(ApiRequest r)
        {
            var list = new List<object>();
            if (r["isContainAll"] == "True") list.Add(new { Id = string.Empty, DicName = "全部" });
            list.AddRange(data.ArticleTypes.Where(t => t.SchoolId == r["schoolId"]).Select(t => new { t.Id, DicName = t.TypeName }));
            return ApiReply.Ok(list);
        }

        #region 教学周与周计划
        /// <summary>
        /// 各学年各学期的教学周：从学期开始那天所在的周一起每 7 天一周，到学期结束
        /// </summary>
        List<object> WeekList()
        {
            var list = new List<object>();
            foreach (var y in info.Years.OrderBy(y => y.StartDate))
            {
                foreach (var s in y.Semesters.OrderBy(s => s.StartDate))
                {
                    var monday = s.StartDate.Date.AddDays(-(((int)s.StartDate.DayOfWeek + 6) % 7));
                    for (int n = 1; monday <= s.EndDate; n++, monday = monday.AddDays(7))
                    {
                        list.Add(new
                        {
                            WeekId = s.Id + "-" + n, WeekName = string.Format("{0}{1}第{2}周", y.Name, s.Name, n), StartDate = monday, EndDate = monday.AddDays(6),
                            IsCurrent = DateTime.Today >= monday && DateTime.Today <= monday.AddDays(6), YearId = y.Id, YearName = y.Name, SemesterId = s.Id, SemesterName = s.Name
                        });
                    }
                }
            }
            return list;
        }

        TeachWeek GradeWeek(string gradeId, DateTime start)
        {
            return data.Weeks.FirstOrDefault(w => string.IsNullOrEmpty(w.ClassId) && w.GradeId == gradeId && w.StartDate.Date == start.Date);
        }

        /// <summary>
        /// classId 不为空时为班级的计划，否则为 gradeId 年级的计划；还没有时答复一个未保存（Status 0）的空计划；
        /// GradeClassWeekStatus 为 1 即该年级本周已有计划
        /// </summary>
        ApiReply GetTeachWeekInfo(ApiRequest r)
        {
            DateTime start = DateTime.Parse(r["startDate"]).Date, end = DateTime.Parse(r["endDate"]).Date;
            string classId = r["classId"];
            var c = info.ClassOf(classId);
            var gradeWeek = GradeWeek(c == null ? r["gradeId"] : c.GradeId, start);
            var week = string.IsNullOrEmpty(classId) ? gradeWeek : data.Weeks.FirstOrDefault(w => w.ClassId == classId && w.StartDate.Date == start);
            if (week == null)
            {
                return ApiReply.Ok(new { Id = Store.NewId(), StartDate = start, EndDate = end, Status = 0, GradeClassWeekStatus = gradeWeek == null ? 0 : 1, GoalList = new object[0], ActivityTypeList = new object[0], ActivityList = new object[0] });
            }
            return ApiReply.Ok(new
            {
                week.Id, week.StartDate, week.EndDate, week.ThemeId, ThemeName = TeachThemeRoutes.NameOf(db, week.ThemeId), week.OrderNum, week.Status,
                GradeClassWeekStatus = gradeWeek == null ? 0 : 1,
                GoalList = data.Goals.Where(g => g.ObjectId == week.Id).OrderBy(g => g.OrderNum).ToList(),
                ActivityTypeList = data.Types.Where(t => t.WeekId == week.Id).OrderBy(t => t.StartTime).Select(TypeModel).ToList(),
                ActivityList = ActivitiesOf(week.Id)
            });
        }

        /// <summary>
        /// TimePeriod：开始时间在 12 点前为上午（0），否则下午（1）
        /// </summary>
        static object TypeModel(WeekType t)
        {
            DateTime time;
            return new { t.Id, t.WeekId, t.TypeName, t.StartTime, t.EndTime, t.IsMerge, TimePeriod = DateTime.TryParse(t.StartTime, out time) && time.Hour >= 12 ? 1 : 0, t.FieldList };
        }

        List<object> ActivitiesOf(string weekId)
        {
            return data.Activities.Where(a => a.WeekId == weekId).OrderBy(a => a.AddDate)
                .Select(a => (object)new { WeekActivityId = a.Id, a.ActivityName, a.WeekId, TypeId = a.ActivityTypeId, a.ActivityDate, HasCourseware = string.IsNullOrEmpty(a.CoursewareId) ? 0 : 1, a.IsWholeWeek }).ToList();
        }

        /// <summary>
        /// AddTeachWeekModel：保存年级的一周（同一年级同一周只有一份）及其活动类型
        /// </summary>
        ApiReply AddTeachWeek(ApiRequest r)
        {
            var m = r.Json();
            var week = m.ToObject<TeachWeek>();
            if (string.IsNullOrEmpty(week.GradeId) || data.Weeks.Any(w => w.Id == week.Id) || GradeWeek(week.GradeId, week.StartDate) != null) return ApiReply.Ok(false);
            week.Status = 3;
            data.Weeks.Add(week);
            foreach (var t in (m["ActivityTypeList"] as JArray ?? new JArray()).Select(x => x.ToObject<WeekType>()))
            {
                t.WeekId = week.Id;
                data.Types.Add(t);
            }
            return ApiReply.Ok(true);
        }

        /// <summary>
        /// DicModel（Tag 为学校）：学校的活动类型名，同名不重复加
        /// </summary>
        ApiReply AddActivityType(ApiRequest r)
        {
            var m = r.Json();
            if (string.IsNullOrWhiteSpace((string)m["DicName"]) || data.TypeNames.Any(t => (string)t["Tag"] == (string)m["Tag"] && (string)t["DicName"] == (string)m["DicName"])) return ApiReply.Ok(false);
            data.TypeNames.Add(m);
            return ApiReply.Ok(true);
        }

        ApiReply AddWeekActivityType(ApiRequest r)
        {
            var t = JsonConvert.DeserializeObject<WeekType>(r.Body);
            if (string.IsNullOrWhiteSpace(t.TypeName) || !data.Weeks.Any(w => w.Id == t.WeekId)) return ApiReply.Ok(false);
            data.Types.Add(t);
            return ApiReply.Ok(true);
        }

        /// <summary>
        /// 改名称、时间与领域（IsMerge 不变）
        /// </summary>
        ApiReply UpdateWeekActivityType(ApiRequest r)
        {
            var m = JsonConvert.DeserializeObject<WeekType>(r.Body);
            var t = data.Types.FirstOrDefault(x => x.Id == m.Id);
            if (t == null || string.IsNullOrWhiteSpace(m.TypeName)) return ApiReply.Ok(false);
            t.TypeName = m.TypeName;
            t.StartTime = m.StartTime;
            t.EndTime = m.EndTime;
            t.FieldList = m.FieldList;
            return ApiReply.Ok(true);
        }

        /// <summary>
        /// 还有该类型的活动时不删
        /// </summary>
        ApiReply DelWeekActivityType(ApiRequest r)
        {
            string id = JsonConvert.DeserializeObject<string>(r.Body);
            if (data.Activities.Any(a => a.ActivityTypeId == id)) return ApiReply.Ok(false);
            return ApiReply.Ok(data.Types.RemoveAll(t => t.Id == id) > 0);
        }

        /// <summary>
        /// UpdateWeekThemeModel：主题须存在
        /// </summary>
        ApiReply SetWeekTheme(ApiRequest r)
        {
            var m = r.Json();
            return ApiReply.Ok(TeachThemeRoutes.NameOf(db, (string)m["ThemeId"]) != null && SetTheme((string)m["WeekId"], (string)m["ThemeId"]));
        }

        bool SetTheme(string weekId, string themeId)
        {
            var week = data.Weeks.FirstOrDefault(w => w.Id == weekId);
            if (week == null) return false;
            week.ThemeId = themeId;
            return true;
        }

        ApiReply AddWeekGoal(ApiRequest r)
        {
            var g = JsonConvert.DeserializeObject<WeekGoal>(r.Body);
            if (string.IsNullOrWhiteSpace(g.Name) || !data.Weeks.Any(w => w.Id == g.ObjectId)) return ApiReply.Ok(false);
            data.Goals.Add(g);
            return ApiReply.Ok(true);
        }

        ApiReply UpdateWeekGoal(ApiRequest r)
        {
            var m = JsonConvert.DeserializeObject<WeekGoal>(r.Body);
            var g = data.Goals.FirstOrDefault(x => x.Id == m.Id);
            if (g == null || string.IsNullOrWhiteSpace(m.Name)) return ApiReply.Ok(false);
            g.Name = m.Name;
            g.Intro = m.Intro;
            return ApiReply.Ok(true);
        }

        /// <summary>
        /// AddPlanToWeekModel：类型须是这一周的
        /// </summary>
        ApiReply AddPlanToWeek(ApiRequest r)
        {
            var a = JsonConvert.DeserializeObject<WeekActivity>(r.Body);
            if (string.IsNullOrWhiteSpace(a.ActivityName) || !data.Types.Any(t => t.Id == a.ActivityTypeId && t.WeekId == a.WeekId)) return ApiReply.Ok(false);
            a.AddDate = DateTime.Now;
            data.Activities.Add(a);
            return ApiReply.Ok(true);
        }

        /// <summary>
        /// WeekPlanlistModel：同年级类型（各学年）的周计划中用过的活动，同名只列一次，名称含 searchName
        /// </summary>
        ApiReply GetActivityListForSelect(ApiRequest r)
        {
            var grade = info.Grades.FirstOrDefault(g => g.Id == r["gradeId"]);
            var gradeIds = info.Grades.Where(g => grade != null && g.Level == grade.Level).Select(g => g.Id).ToList();
            var weekIds = data.Weeks.Where(w => gradeIds.Contains(w.GradeId)).Select(w => w.Id).ToList();
            return ApiReply.Ok(data.Activities.Where(a => weekIds.Contains(a.WeekId) && a.ActivityName.Contains(r["searchName"] ?? string.Empty))
                .GroupBy(a => a.ActivityName).Select(g => g.First())
                .Select(a => new { CoursewareId = string.IsNullOrEmpty(a.CoursewareId) ? a.Id : a.CoursewareId, DisplayName = a.ActivityName, a.ActivityName, Summary = a.Intro, IsCourseware = string.IsNullOrEmpty(a.CoursewareId) ? 0 : 1 }).ToList());
        }

        /// <summary>
        /// UpdateActivityModel：改名称与介绍
        /// </summary>
        ApiReply UpdateActivity(ApiRequest r)
        {
            var m = JsonConvert.DeserializeObject<WeekActivity>(r.Body);
            var a = data.Activities.FirstOrDefault(x => x.Id == m.Id);
            if (a == null || string.IsNullOrWhiteSpace(m.ActivityName)) return ApiReply.Ok(false);
            a.ActivityName = m.ActivityName;
            a.Intro = m.Intro;
            a.LastModifier = m.LastModifier;
            return ApiReply.Ok(true);
        }

        /// <summary>
        /// UpdateActivityModel：拖到同一周的另一类型或另一天
        /// </summary>
        ApiReply UpdateActivityTime(ApiRequest r)
        {
            var m = JsonConvert.DeserializeObject<WeekActivity>(r.Body);
            var a = data.Activities.FirstOrDefault(x => x.Id == m.Id);
            if (a == null || !data.Types.Any(t => t.Id == m.ActivityTypeId && t.WeekId == a.WeekId)) return ApiReply.Ok(false);
            a.ActivityTypeId = m.ActivityTypeId;
            a.ActivityDate = m.ActivityDate;
            a.IsWholeWeek = m.IsWholeWeek;
            return ApiReply.Ok(true);
        }

        /// <summary>
        /// VerifyWeekModel：把班级已制作的一周标为已审阅
        /// </summary>
        ApiReply VerifyWeekPlan(ApiRequest r)
        {
            var m = r.Json();
            var week = data.Weeks.FirstOrDefault(w => w.Id == (string)m["WeekPlanId"] && w.ClassId == (string)m["ClassId"] && !string.IsNullOrEmpty(w.ClassId));
            if (week == null) return ApiReply.Ok(false);
            week.Status = 3;
            week.VerifierId = (string)m["VerifierId"];
            return ApiReply.Ok(true);
        }

        /// <summary>
        /// UseWeekModel：把这一周（班级的）计划复制为年级该周的计划，覆盖年级原有的安排
        /// </summary>
        ApiReply UseWeekPlanToGrade(ApiRequest r)
        {
            var m = r.Json();
            var source = data.Weeks.FirstOrDefault(w => w.Id == (string)m["WeekId"]);
            string gradeId = (string)m["GradeId"];
            if (source == null || info.Grades.All(g => g.Id != gradeId)) return ApiReply.Ok(false);
            var old = GradeWeek(gradeId, (DateTime)m["StartDate"]);
            if (old != null)
            {
                data.Weeks.Remove(old);
                data.Types.RemoveAll(t => t.WeekId == old.Id);
                data.Goals.RemoveAll(g => g.ObjectId == old.Id);
                data.Activities.RemoveAll(a => a.WeekId == old.Id);
            }
            var week = new TeachWeek { Id = Store.NewId(), SchoolId = (string)m["SchoolId"], GradeId = gradeId, WeekName = source.WeekName, SemesterId = source.SemesterId, ThemeId = source.ThemeId,
                TeacherId = (string)m["TeacherId"], StartDate = (DateTime)m["StartDate"], EndDate = (DateTime)m["EndDate"], OrderNum = source.OrderNum, Status = 3 };
            data.Weeks.Add(week);
            foreach (var t in data.Types.Where(t => t.WeekId == source.Id).ToList())
            {
                var copy = new WeekType { Id = Store.NewId(), WeekId = week.Id, TypeName = t.TypeName, StartTime = t.StartTime, EndTime = t.EndTime, IsMerge = t.IsMerge, FieldList = t.FieldList };
                data.Types.Add(copy);
                data.Activities.AddRange(data.Activities.Where(a => a.ActivityTypeId == t.Id).ToList().Select(a => new WeekActivity { Id = Store.NewId(), WeekId = week.Id, ActivityTypeId = copy.Id,
                    ActivityName = a.ActivityName, Intro = a.Intro, GradeId = gradeId, AdderId = a.AdderId, LastModifier = week.TeacherId, CoursewareId = a.CoursewareId, ActivityDate = a.ActivityDate, AddDate = a.AddDate, IsWholeWeek = a.IsWholeWeek }));
            }
            data.Goals.AddRange(data.Goals.Where(g => g.ObjectId == source.Id).ToList().Select(g => new WeekGoal { Id = Store.NewId(), ObjectId = week.Id, Name = g.Name, Intro = g.Intro, OrderNum = g.OrderNum, GuideTargetList = g.GuideTargetList }));
            return ApiReply.Ok(true);
        }
        #endregion

        #region 活动详情
        /// <summary>
        /// WeekActivityInfoModel：活动、其类型与录入教师，以及该活动的教学笔记和评分
        /// </summary>
        ApiReply GetWeekActivityInfo(ApiRequest r)
        {
            var a = data.Activities.FirstOrDefault(x => x.Id == r["weekActivityPlanId"]);
            if (a == null) return ApiReply.Fail(Status.ParamError, "活动不存在");
            var t = data.Types.FirstOrDefault(x => x.Id == a.ActivityTypeId) ?? new WeekType();
            var note = data.Notes.FirstOrDefault(n => n.WeekActivityId == a.Id);
            var adder = db.FindAccount(a.AdderId);
            var verifier = note == null ? null : db.FindAccount(note.VerifierId);
            return ApiReply.Ok(new
            {
                WeekActivityId = a.Id, a.CoursewareId, HasCourseware = string.IsNullOrEmpty(a.CoursewareId) ? 0 : 1, a.ActivityName, a.WeekId, a.GradeId, a.ActivityTypeId,
                ActivityTypeName = t.TypeName, ActivityTypeStartTime = t.StartTime, ActivityTypeEndTime = t.EndTime, TeacherId = a.AdderId, TeacherName = adder == null ? null : adder.TeacherName,
                a.ActivityDate, ShowTime = string.Format("{0} {1}-{2}", a.IsWholeWeek ? "全周" : a.ActivityDate.ToString("yyyy-MM-dd"), t.StartTime, t.EndTime), a.Intro, a.IsWholeWeek,
                HasTeachNote = note != null, IsVerify = note != null && note.ScoreId != null, NoteId = note == null ? null : note.Id, NoteContent = note == null ? null : note.Content,
                NoteScore = note == null ? 0 : note.Score, VerifierName = verifier == null ? null : verifier.TeacherName, VerifyContent = note == null ? null : note.ScoreContent
            });
        }

        /// <summary>
        /// RecordlistModel：活动的教学记录，新的在前；startNum 从 1 数起，取 endNum - startNum 条
        /// </summary>
        ApiReply GetActivityRecordList(ApiRequest r)
        {
            var a = data.Activities.FirstOrDefault(x => x.Id == r["weekActivityPlanId"]);
            return ApiReply.Ok(data.Records.Where(x => x.WeekActivityId == r["weekActivityPlanId"]).OrderByDescending(x => x.AddDate).Skip(r.Int("startNum") - 1).Take(r.Int("endNum") - r.Int("startNum"))
                .Select(x =>
                {
                    var sender = db.FindAccount(x.SenderId);
                    var students = AppraisedStudents(x.Id);
                    return new
                    {
                        x.Id, ActivityId = x.WeekActivityId, ActivityName = a == null ? null : a.ActivityName, x.Intro, x.SenderId, SenderName = sender == null ? null : sender.TeacherName,
                        SenderPhoto = sender == null ? null : db.Url(sender.HeadPhoto), x.AddDate, x.PhotoList, x.VideoList, AppraiseStudentNum = students.Count,
                        AppraiseStudentPhotoList = students.Select(s => db.Url(s.HeadPhoto)).ToList(), x.Note, CommentNum = CommentRoutes.CountOf(db, x.Id),
                        IsManage = x.SenderId == r["teacherId"] ? 1 : 0, x.ClassId
                    };
                }).ToList());
        }

        List<Student> AppraisedStudents(string recordId)
        {
            var ids = data.Appraisals.Where(x => x.RecordId == recordId).Select(x => x.StudentId).Distinct().ToList();
            return info.Students.Where(s => ids.Contains(s.Id)).ToList();
        }

        /// <summary>
        /// StudentAppraiseModel：班里现在的幼儿，各带这条记录中对他的评价
        /// </summary>
        ApiReply GetAppraiseStudentList(ApiRequest r)
        {
            return ApiReply.Ok(info.StudentClasses.Where(x => x.ClassId == r["classId"] && x.EndDate == null).OrderBy(x => x.StudentNo)
                .Select(x => info.Students.First(s => s.Id == x.StudentId))
                .Select(s => new { StudentId = s.Id, StudentName = s.Name, HeadPhoto = db.Url(s.HeadPhoto), LevelList = data.Appraisals.Where(x => x.RecordId == r["recordId"] && x.StudentId == s.Id).ToList() }).ToList());
        }

        /// <summary>
        /// AddScoreModel：给教学笔记（ObjectId）评分，已评过的不再评
        /// </summary>
        ApiReply AddTeachNoteScore(ApiRequest r)
        {
            var m = r.Json();
            var note = data.Notes.FirstOrDefault(n => n.Id == (string)m["ObjectId"]);
            if (note == null || note.ScoreId != null) return ApiReply.Ok(false);
            note.ScoreId = (string)m["Id"];
            note.Score = (int)m["Score"];
            note.ScoreContent = (string)m["CommentContent"];
            note.VerifierId = (string)m["AdderId"];
            return ApiReply.Ok(true);
        }

        ApiReply DelTeachNoteScore(ApiRequest r)
        {
            var note = data.Notes.FirstOrDefault(n => n.Id == JsonConvert.DeserializeObject<string>(r.Body));
            if (note == null || note.ScoreId == null) return ApiReply.Ok(false);
            note.ScoreId = note.ScoreContent = note.VerifierId = null;
            note.Score = 0;
            return ApiReply.Ok(true);
        }
        #endregion

        #region 统计
        /// <summary>
        /// 年级计划中各领域的活动数：每个活动计入其类型所属的每个领域
        /// </summary>
        Dictionary<string, int> FieldCounts(string gradeId)
        {
            var counts = new Dictionary<string, int>();
            foreach (var t in data.Types.Where(t => data.Weeks.Any(w => w.Id == t.WeekId && w.GradeId == gradeId && string.IsNullOrEmpty(w.ClassId))))
            {
                foreach (var f in t.FieldList ?? new JArray())
                {
                    int n;
                    counts.TryGetValue((string)f["FieldName"], out n);
                    counts[(string)f["FieldName"]] = n + data.Activities.Count(a => a.ActivityTypeId == t.Id);
                }
            }
            return counts;
        }

        /// <summary>
        /// GradeYearStatisticsModel：每个年级类型（以最近学年的年级为名）各学年各领域的活动数
        /// </summary>
        ApiReply GetAllActivityStatistics(ApiRequest r)
        {
            return ApiReply.Ok(info.Grades.GroupBy(g => g.Level).OrderBy(l => l.Key).Select(l =>
            {
                var years = (from g in l join y in info.Years on g.YearId equals y.Id orderby y.StartDate select new { g, y }).ToList();
                var last = years.Select(x => x.g).DefaultIfEmpty(l.First()).Last();
                return new
                {
                    GradeId = last.Id, GradeName = last.Name, GradeLevel = l.Key,
                    YearList = years.SelectMany(x => FieldCounts(x.g.Id).Select(f => new { YearName = x.y.Name, FieldName = f.Key, ActivityCount = f.Value })).ToList()
                };
            }).ToList());
        }

        /// <summary>
        /// TeacherUseStatisticsModel：在职教师（gradeLevel 大于 0 时只取在该学年该年级类型的班任职的）在 startDate 至 endDate
        /// 录入的活动（其中带课件的）、发的教学记录及其中观察的幼儿人次、各类文章数与平均得分
        /// </summary>
        ApiReply GetTeacherUseStatisticsList(ApiRequest r)
        {
            DateTime start = DateTime.Parse(r["startDate"]), end = DateTime.Parse(r["endDate"]).AddDays(1);
            int level = r.Int("gradeLevel");
            var classes = info.Classes.Where(c => info.GradeOf(c).YearId == r["yearId"] && (level <= 0 || info.GradeOf(c).Level == level)).ToList();
            Func<DateTime, bool> inRange = d => d >= start && d < end;
            return ApiReply.Ok(db.Accounts.Where(a => info.TeacherOf(a).Status == 0 && (a.TeacherName ?? string.Empty).Contains(r["searchContent"] ?? string.Empty)).Select(a => new
            {
                Account = a,
                Classes = classes.Where(c => info.TeacherClasses.Any(x => x.TeacherId == a.Id && x.ClassId == c.Id)).Select(c => c.Name).ToList()
            }).Where(x => level <= 0 || x.Classes.Count > 0).Select(x =>
            {
                var plans = data.Activities.Where(a => a.AdderId == x.Account.Id && inRange(a.AddDate)).ToList();
                var records = data.Records.Where(a => a.SenderId == x.Account.Id && inRange(a.AddDate)).ToList();
                return new
                {
                    TeacherId = x.Account.Id, x.Account.TeacherName, ClassName = string.Join(",", x.Classes), AcivityPlanCount = plans.Count,
                    CoursewareCount = plans.Count(a => !string.IsNullOrEmpty(a.CoursewareId)), RecordCount = records.Count,
                    StudentAppraiseCount = records.Sum(a => AppraisedStudents(a.Id).Count),
                    ArticleStatisticsList = data.ArticleTypes.Where(t => t.SchoolId == db.School.Id).Select(t =>
                    {
                        var articles = data.Articles.Where(a => a.TypeId == t.Id && a.TeacherId == x.Account.Id && inRange(a.AddDate)).ToList();
                        return new { TeacherId = x.Account.Id, TypeId = t.Id, t.TypeName, ArticleCount = articles.Count, Score = articles.Count == 0 ? 0 : articles.Average(a => a.Score) };
                    }).ToList()
                };
            }).ToList());
        }
        #endregion
    }
}
