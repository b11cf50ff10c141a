// 学校 Web API 的替身（stand-in）：/api/TeachTheme 活动主题的年级、列表（按年级、关键字筛选并分页）、详情、添加、修改与删除。
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SchoolApi.Routes
{
    public class TeachThemeRoutes : IRoutes
    {
        /// <summary>
        /// AddThemeModel 的字段；FileList 原样保存
        /// </summary>
        class Theme
        {
            public string ThemeId, ThemeName, ThemeContent, AdderId, SchoolId;
            public List<string> UseToGradeLevels;
            public JArray FileList;
            public int IsPublish, ViewCount;
            public DateTime AddDate;
        }

        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Store, TeachThemeRoutes> all = new System.Runtime.CompilerServices.ConditionalWeakTable<Store, TeachThemeRoutes>();
        readonly List<Theme> themes = new List<Theme>();
        Store db;

        /// <summary>
        /// 主题名（没有该主题时为 null），供周计划显示本周主题
        /// </summary>
        public static string NameOf(Store db, string themeId)
        {
            TeachThemeRoutes routes;
            return all.TryGetValue(db, out routes) ? routes.themes.Where(t => t.ThemeId == themeId).Select(t => t.ThemeName).FirstOrDefault() : null;
        }

        public void Register(ApiServer api)
        {
            db = api.Store;
            all.Add(db, this);
            api.Add("/api/TeachTheme/GetGradeList", GetGradeList);
            api.Add("/api/TeachTheme/GetTeachThemeList", GetTeachThemeList);
            api.Add("/api/TeachTheme/GetTeachThemeInfo", GetTeachThemeInfo);
            api.Add("/api/TeachTheme/GetThemeDetailForUpdate", r => ApiReply.Ok(themes.FirstOrDefault(t => t.ThemeId == r["themeId"])));
            api.Add("/api/TeachTheme/AddTeachTheme", r => Save(r, true));
            api.Add("/api/TeachTheme/UpdateTeachTheme", r => Save(r, false));
            api.Add("/api/TeachTheme/DelTeachTheme", r => ApiReply.Ok(themes.RemoveAll(t => t.ThemeId == (string)r.Json()["Id"]) > 0));
        }

        /// <summary>
        /// “全部”（Id、Tag 为空）在前，其后为当前学年的各年级，Tag 为年级级别
        /// </summary>
        ApiReply GetGradeList(ApiRequest r)
        {
            var list = new List<object> { new { Id = string.Empty, DicName = "全部", Tag = string.Empty } };
            list.AddRange(Grades().Select(g => (object)new { g.Id, DicName = g.Name, Tag = g.Level.ToString() }));
            return ApiReply.Ok(list);
        }

        List<Grade> Grades()
        {
            return BaseInfo.Of(db).Grades.Where(g => g.YearId == db.School.CurrentYearId).OrderBy(g => g.Level).ToList();
        }

        string GradeNames(Theme t)
        {
            return t.UseToGradeLevels == null ? "全部" : string.Join(",", Grades().Where(g => t.UseToGradeLevels.Contains(g.Level.ToString())).Select(g => g.Name));
        }

        /// <summary>
        /// startNum、endNum 从 1 数起（含两端）；gradeLevel 为空时不按年级筛选，不限年级的主题适用于每个年级
        /// </summary>
        ApiReply GetTeachThemeList(ApiRequest r)
        {
            string level = r["gradeLevel"], key = r["searchKey"];
            var found = themes.Where(t => t.SchoolId == r["schoolId"]
                    && (string.IsNullOrEmpty(level) || t.UseToGradeLevels == null || t.UseToGradeLevels.Contains(level))
                    && (string.IsNullOrEmpty(key) || t.ThemeName.Contains(key)))
                .OrderByDescending(t => t.AddDate).ToList();
            int start = Math.Max(r.Int("startNum"), 1), end = r.Int("endNum");
            return ApiReply.Ok(new
            {
                TotalCount = found.Count,
                ThemeList = found.Skip(start - 1).Take(Math.Max(end - start + 1, 0)).Select(t => new { Id = t.ThemeId, t.ThemeName, GradeName = GradeNames(t), t.AddDate, AutherName = AuthorName(t) }).ToList()
            });
        }

        string AuthorName(Theme t)
        {
            var a = db.FindAccount(t.AdderId);
            return a == null ? string.Empty : a.TeacherName;
        }

        /// <summary>
        /// 每看一次浏览数加一；CanManage：作者本人为 1
        /// </summary>
        ApiReply GetTeachThemeInfo(ApiRequest r)
        {
            var t = themes.FirstOrDefault(x => x.ThemeId == r["themeId"]);
            if (t == null) return ApiReply.Ok(null);
            t.ViewCount++;
            return ApiReply.Ok(new { t.ThemeId, t.ThemeName, t.ThemeContent, t.AdderId, AutherName = AuthorName(t), t.AddDate, t.ViewCount, t.FileList, CanManage = t.AdderId == r["teacherId"] ? 1 : 0, IsPublic = t.IsPublish });
        }

        /// <summary>
        /// 同校同名的另一主题不存，答复 false；修改保留添加日期与浏览数
        /// </summary>
        ApiReply Save(ApiRequest r, bool isAdd)
        {
            var t = JsonConvert.DeserializeObject<Theme>(r.Body);
            var old = themes.FirstOrDefault(x => x.ThemeId == t.ThemeId);
            if (string.IsNullOrWhiteSpace(t.ThemeName) || (isAdd ? old != null : old == null)
                || themes.Any(x => x.SchoolId == t.SchoolId && x.ThemeName == t.ThemeName && x.ThemeId != t.ThemeId)) return ApiReply.Ok(false);
            t.AddDate = isAdd ? DateTime.Now : old.AddDate;
            if (!isAdd) { t.ViewCount = old.ViewCount; themes.Remove(old); }
            themes.Add(t);
            return ApiReply.Ok(true);
        }
    }
}
