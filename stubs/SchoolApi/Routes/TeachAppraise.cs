// 学校 Web API 的替身（stand-in）：/api/TeachAppraise 评价体系（各年级类型的领域、评价项与其等级，默认评价体系，指南目标）
// 与评价统计（按学年、年级类型、班级和日期统计幼儿的评价结果）。
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;

namespace SchoolApi.Routes
{
    public class TeachAppraiseRoutes : IRoutes
    {
        public class Ordered
        {
            public string Id;
            public int OrderNum;
        }

        /// <summary>
        /// AppraiseFieldModel 的字段；IsActive 0 为已无效（有评价项的领域删除时只置无效）
        /// </summary>
        public class AppraiseField : Ordered
        {
            public string FieldName, Intro, SchoolId;
            public int IsActive, GradeLevel;
        }

        /// <summary>
        /// AppraiseModel 的字段（UseTimes 由评价结果算出）
        /// </summary>
        public class AppraiseItem : Ordered
        {
            public string FieldId, AppraiseName, AdderId;
            public int UseTimes;
            public List<AppraiseLevel> LevelList;
            public List<GuideTarget> GuideTargetList;
        }

        /// <summary>
        /// AppraiseLevelModel 的字段：Level 越小越好，1 为最好
        /// </summary>
        public class AppraiseLevel
        {
            public string Id, LevelName, LevelAlias;
            public int Level, UseTimes;
        }

        /// <summary>
        /// GuideTargetModel 的字段
        /// </summary>
        public class GuideTarget
        {
            public string Id, FieldName, TypeName, TargetName, ShortName, FieldColor;
            public int FieldOrderNum, TypeOrderNum, TargetOrderNum;
        }

        /// <summary>
        /// 《3-6岁儿童学习与发展指南》的五个领域：名称、简称、颜色、子领域与其目标
        /// </summary>
        static readonly string[][] guide =
        {
            new[] { "健康", "健", "#F08080", "身心状况", "具有健康的体态", "情绪安定愉快" },
            new[] { "语言", "语", "#6495ED", "倾听与表达", "认真听并能听懂常用语言", "愿意讲话并能清楚地表达" },
            new[] { "社会", "社", "#F4A460", "人际交往", "愿意与人交往", "能与同伴友好相处" },
            new[] { "科学", "科", "#3CB371", "科学探究", "亲近自然，喜欢探究", "具有初步的探究能力" },
            new[] { "艺术", "艺", "#BA55D3", "感受与欣赏", "喜欢自然界与生活中美的事物", "喜欢进行艺术活动并大胆表现" }
        };

        /// <summary>
        /// 默认评价体系每个评价项的等级
        /// </summary>
        static readonly string[] defaultLevels = { "优秀", "良好", "需努力" };

        /// <summary>
        /// 编辑评价项时列出的等级行数（空行留作新增等级，保存时客户端去掉空行）
        /// </summary>
        const int LevelRows = 4;

        public readonly List<AppraiseField> Fields = new List<AppraiseField>();
        public readonly List<AppraiseItem> Items = new List<AppraiseItem>();
        BaseInfo data;
        Store db;

        public void Register(ApiServer api)
        {
            db = api.Store;
            data = BaseInfo.Of(db);
            api.Add("/api/TeachAppraise/GetIsExistsAppraise", r => ApiReply.Ok(Fields.Any(f => f.SchoolId == r["schoolId"])));
            api.Add("/api/TeachAppraise/AddDefaultAppraise", AddDefaultAppraise);
            api.Add("/api/TeachAppraise/GetAppraiseFieldList", r => ApiReply.Ok(Fields.Where(f => f.SchoolId == r["schoolId"]
                && (string.IsNullOrEmpty(r["gradeLevel"]) || f.GradeLevel.ToString() == r["gradeLevel"])).OrderBy(f => f.OrderNum).ToList()));
            api.Add("/api/TeachAppraise/AddAppraiseField", r => SaveField(JsonConvert.DeserializeObject<AppraiseField>(r.Body), true));
            api.Add("/api/TeachAppraise/UpdateAppraiseField", r => SaveField(JsonConvert.DeserializeObject<AppraiseField>(r.Body), false));
            api.Add("/api/TeachAppraise/GetAppraiseCount", r => ApiReply.Ok(Items.Count(i => i.FieldId == r["fieldId"])));
            api.Add("/api/TeachAppraise/DelAppraiseField", DelAppraiseField);
            api.Add("/api/TeachAppraise/UpdateFieldStatus", r => ApiReply.Ok(SetActive(JsonConvert.DeserializeObject<string>(r.Body))));
            api.Add("/api/TeachAppraise/UpdateAppraiseFieldOrder", r => Swap(r, Fields, (a, b) => a.SchoolId == b.SchoolId && a.GradeLevel == b.GradeLevel));
            api.Add("/api/TeachAppraise/GetAppraiseList", r => ApiReply.Ok(Items.Where(i => i.FieldId == r["fieldId"]).OrderBy(i => i.OrderNum).Select(Counted).ToList()));
            api.Add("/api/TeachAppraise/GetAppraiseForUpdate", GetAppraiseForUpdate);
            api.Add("/api/TeachAppraise/AddAppraise", r => SaveItem(JsonConvert.DeserializeObject<AppraiseItem>(r.Body), true));
            api.Add("/api/TeachAppraise/UpdateAppraise", r => SaveItem(JsonConvert.DeserializeObject<AppraiseItem>(r.Body), false));
            api.Add("/api/TeachAppraise/DelAppraise", DelAppraise);
            api.Add("/api/TeachAppraise/UpdateAppraiseOrder", r => Swap(r, Items, (a, b) => a.FieldId == b.FieldId));
            api.Add("/api/TeachAppraise/GetGuideTargetListForSelect", r => ApiReply.Ok(guide.Select((g, i) => new
            {
                FieldId = "guide" + (i + 1), FieldName = g[0], FieldShortName = g[1], FieldColor = g[2], TaregetList = TargetsOf(i)
            }).ToList()));
            api.Add("/api/TeachAppraise/GetAppraiseStatisticsList", GetAppraiseStatisticsList);
        }

        static List<GuideTarget> TargetsOf(int field)
        {
            var g = guide[field];
            return g.Skip(4).Select((t, j) => new GuideTarget
            {
                Id = string.Format("guide{0}-{1}", field + 1, j + 1), FieldName = g[0], FieldOrderNum = field + 1, TypeName = g[3], TypeOrderNum = 1,
                TargetName = t, TargetOrderNum = j + 1, ShortName = g[1] + (j + 1), FieldColor = g[2]
            }).ToList();
        }

        #region 领域

        /// <summary>
        /// 名称为空或同校同年级类型已有同名领域时答复 false
        /// </summary>
        ApiReply SaveField(AppraiseField f, bool add)
        {
            var old = Fields.FirstOrDefault(x => x.Id == f.Id);
            if (string.IsNullOrWhiteSpace(f.FieldName) || (add ? old != null : old == null)) return ApiReply.Ok(false);
            var owner = old ?? f;
            if (Fields.Any(x => x.Id != f.Id && x.SchoolId == owner.SchoolId && x.GradeLevel == owner.GradeLevel && x.FieldName == f.FieldName)) return ApiReply.Ok(false);
            if (add) Fields.Add(f);
            else
            {
                old.FieldName = f.FieldName;
                old.Intro = f.Intro;
            }
            return ApiReply.Ok(true);
        }

        /// <summary>
        /// 领域有评价项时只置为无效，否则删除
        /// </summary>
        ApiReply DelAppraiseField(ApiRequest r)
        {
            var f = Fields.FirstOrDefault(x => x.Id == JsonConvert.DeserializeObject<string>(r.Body));
            if (f == null) return ApiReply.Ok(false);
            if (Items.Any(i => i.FieldId == f.Id)) f.IsActive = 0;
            else Fields.Remove(f);
            return ApiReply.Ok(true);
        }

        bool SetActive(string id)
        {
            var f = Fields.FirstOrDefault(x => x.Id == id);
            if (f != null) f.IsActive = 1;
            return f != null;
        }

        /// <summary>
        /// 学校还没有评价体系时，为当前学年的每个年级类型加入指南的五个领域，每个目标一个评价项；答复是否有了评价体系
        /// </summary>
        ApiReply AddDefaultAppraise(ApiRequest r)
        {
            string schoolId = JsonConvert.DeserializeObject<string>(r.Body);
            if (!Fields.Any(f => f.SchoolId == schoolId))
            {
                foreach (int level in data.Grades.Where(g => g.YearId == db.School.CurrentYearId).Select(g => g.Level).Distinct())
                {
                    for (int i = 0; i < guide.Length; i++)
                    {
                        var field = new AppraiseField { Id = Store.NewId(), FieldName = guide[i][0], Intro = string.Empty, SchoolId = schoolId, IsActive = 1, GradeLevel = level, OrderNum = i + 1 };
                        Fields.Add(field);
                        foreach (var t in TargetsOf(i))
                        {
                            Items.Add(new AppraiseItem
                            {
                                Id = Store.NewId(), FieldId = field.Id, AppraiseName = t.TargetName, AdderId = r.UserId, OrderNum = t.TargetOrderNum,
                                GuideTargetList = new List<GuideTarget> { t },
                                LevelList = defaultLevels.Select((n, k) => new AppraiseLevel { Id = Store.NewId(), Level = k + 1, LevelName = n }).ToList()
                            });
                        }
                    }
                }
            }
            return ApiReply.Ok(Fields.Any(f => f.SchoolId == schoolId));
        }

        #endregion

        #region 评价项

        /// <summary>
        /// 评价项及其等级的使用次数（活动记录中的评价数；评价由教师端记下，本客户端只读）
        /// </summary>
        AppraiseItem Counted(AppraiseItem i)
        {
            var appraisals = TeachPlanData.Of(db).Appraisals;
            i.UseTimes = appraisals.Count(x => x.AppraiseItemId == i.Id);
            foreach (var l in i.LevelList) l.UseTimes = appraisals.Count(x => x.Id == l.Id);
            return i;
        }

        /// <summary>
        /// 评价项连同空的等级行（共 LevelRows 行，空行的等级接着编号）；appraiseId 为空或找不到时为一个空白评价项
        /// </summary>
        ApiReply GetAppraiseForUpdate(ApiRequest r)
        {
            var found = Items.FirstOrDefault(i => i.Id == r["appraiseId"]);
            var item = found == null ? new AppraiseItem { AppraiseName = string.Empty, LevelList = new List<AppraiseLevel>(), GuideTargetList = new List<GuideTarget>() }
                : JsonConvert.DeserializeObject<AppraiseItem>(JsonConvert.SerializeObject(Counted(found)));
            for (int n = item.LevelList.Count; n < LevelRows; n++)
            {
                item.LevelList.Add(new AppraiseLevel { Level = n == 0 ? 1 : item.LevelList.Max(l => l.Level) + 1, LevelName = string.Empty });
            }
            return ApiReply.Ok(item);
        }

        /// <summary>
        /// 名称为空、没有等级或领域不存在时答复 false；没有 Id 的等级为新等级，修改时没有带来的等级即删除
        /// </summary>
        ApiReply SaveItem(AppraiseItem i, bool add)
        {
            var old = Items.FirstOrDefault(x => x.Id == i.Id);
            if (string.IsNullOrWhiteSpace(i.AppraiseName) || i.LevelList == null || i.LevelList.Count == 0 || (add ? old != null : old == null)
                || !Fields.Any(f => f.Id == (add ? i.FieldId : old.FieldId))) return ApiReply.Ok(false);
            foreach (var l in i.LevelList.Where(l => string.IsNullOrEmpty(l.Id))) l.Id = Store.NewId();
            if (add) Items.Add(i);
            else
            {
                old.AppraiseName = i.AppraiseName;
                old.LevelList = i.LevelList;
                old.GuideTargetList = i.GuideTargetList;
            }
            return ApiReply.Ok(true);
        }

        /// <summary>
        /// 已有评价结果的评价项不能删除
        /// </summary>
        ApiReply DelAppraise(ApiRequest r)
        {
            string id = JsonConvert.DeserializeObject<string>(r.Body);
            if (TeachPlanData.Of(db).Appraisals.Any(x => x.AppraiseItemId == id)) return ApiReply.Ok(false);
            return ApiReply.Ok(Items.RemoveAll(i => i.Id == id) > 0);
        }

        #endregion

        /// <summary>
        /// DicModel：Id 与 DicName 两项（同一组内）交换位置；先把组内按现在的顺序编为 1..n
        /// </summary>
        static ApiReply Swap<T>(ApiRequest r, List<T> list, Func<T, T, bool> sameGroup) where T : Ordered
        {
            var pair = r.Json();
            var a = list.FirstOrDefault(x => x.Id == (string)pair["Id"]);
            var b = list.FirstOrDefault(x => x.Id == (string)pair["DicName"]);
            if (a == null || b == null || !sameGroup(a, b)) return ApiReply.Ok(false);
            int n = 0;
            foreach (var x in list.Where(x => sameGroup(a, x)).OrderBy(x => x.OrderNum).ToList()) x.OrderNum = ++n;
            n = a.OrderNum;
            a.OrderNum = b.OrderNum;
            b.OrderNum = n;
            return ApiReply.Ok(true);
        }

        /// <summary>
        /// 学年内该年级类型（classId 不空时为该班）的幼儿在 startDate..endDate 得到的评价：
        /// 该年级类型的每个领域、每个评价项，按等级和日期计数
        /// </summary>
        ApiReply GetAppraiseStatisticsList(ApiRequest r)
        {
            int level = r.Int("gradeLevel");
            DateTime start = DateTime.Parse(r["startDate"], CultureInfo.InvariantCulture), end = DateTime.Parse(r["endDate"], CultureInfo.InvariantCulture);
            var classIds = string.IsNullOrEmpty(r["classId"])
                ? data.ClassesOf(r["yearId"], null).Where(c => data.GradeOf(c).Level == level).Select(c => c.Id).ToList()
                : new List<string> { r["classId"] };
            // 评价的班级与日期是其活动记录的
            var plan = TeachPlanData.Of(db);
            var results = plan.Appraisals.Join(plan.Records, x => x.RecordId, t => t.Id, (x, t) => new { LevelId = x.Id, t.ClassId, AppraiseDate = t.AddDate })
                .Where(x => classIds.Contains(x.ClassId) && x.AppraiseDate.Date >= start && x.AppraiseDate.Date <= end).ToList();
            return ApiReply.Ok(Fields.Where(f => f.SchoolId == r["schoolId"] && f.GradeLevel == level).OrderBy(f => f.OrderNum).Select(f => new
            {
                FieldId = f.Id,
                f.FieldName,
                ItemList = Items.Where(i => i.FieldId == f.Id).OrderBy(i => i.OrderNum).Select(i => new
                {
                    FieldId = f.Id,
                    ItemId = i.Id,
                    ItemName = i.AppraiseName,
                    LevelList = i.LevelList.SelectMany(l => results.Where(x => x.LevelId == l.Id).GroupBy(x => x.AppraiseDate.Date).Select(g => new
                    {
                        ItemId = i.Id, LevelId = l.Id, l.LevelName, AppraiseDate = g.Key, AppraiseCount = g.Count()
                    })).OrderBy(x => x.AppraiseDate).ToList()
                }).ToList()
            }).ToList());
        }
    }
}
