// 学校 Web API 的替身（stand-in）：/api/Courseware 幼儿园课件库（课程、课程系列、来源、年级与学科目录）。
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SchoolApi.Routes
{
    public class CoursewareRoutes : IRoutes
    {
        /// <summary>
        /// 课件的年级与学科目录，Id 为从 1 起的序号
        /// </summary>
        static readonly string[] GradeNames = { "托班", "小班", "中班", "大班", "学前班" };
        static readonly string[] SubjectNames = { "健康", "语言", "社会", "科学", "艺术" };

        /// <summary>
        /// 来源：本园原创课件的来源 Id 是学校 Id，复制引用来的课件的来源 Id 是 CopySource
        /// </summary>
        const string CopySource = "copy";

        class Series
        {
            public string Id, SchoolId, Name, Dec, CreaterId;
            public DateTime AddDate;
            public int IsActive = 1;
        }

        /// <summary>
        /// SourceType 0 本园原创，1 复制引用（OriginalId 为原课程）；ResList、TeachCaseList 为客户端交来的 FileModel、PubFileModel
        /// </summary>
        class Course
        {
            public string Id, SchoolId, Name, GradeId, SubjectId, SeriesId, AuthorId, AdderId, CoverImg, Summary, TeachPlan, OriginalId;
            public int SourceType, IsPublish;
            public DateTime AddDate;
            public JArray ResList = new JArray(), TeachCaseList = new JArray();
        }

        Store db;
        readonly List<Series> series = new List<Series>();
        readonly List<Course> courses = new List<Course>();

        public void Register(ApiServer api)
        {
            db = api.Store;
            // isContainAll 时前面是“全部”
            api.Add("/api/Courseware/GetCoursewareGrade", r => ApiReply.Ok(Catalog(GradeNames, r["isContainAll"] == "True")));
            api.Add("/api/Courseware/GetCoursewareSubject", r => ApiReply.Ok(Catalog(SubjectNames, r["isContainAll"] == "True")));
            api.Add("/api/Courseware/GetSourceList", r => ApiReply.Ok(new List<object> { Dic(string.Empty, "全部"), Dic(r["schoolId"], "本园课件"), Dic(CopySource, "引用课件") }));
            api.Add("/api/Courseware/GetSchoolSeries", GetSchoolSeries);
            api.Add("/api/Courseware/GetSchoolSeriesList", GetSchoolSeriesList);
            api.Add("/api/Courseware/GetSeriesCount", r => ApiReply.Ok(SeriesOf(r["schoolId"]).Count()));
            // startNum 从 1 起，onePageNum 为每页数量
            api.Add("/api/Courseware/GetSeriesList", r => ApiReply.Ok(SeriesOf(r["schoolId"]).Skip(r.Int("startNum") - 1).Take(r.Int("onePageNum")).Select(s => new
            {
                Id = s.Id,
                SeriesName = s.Name,
                SeriesDec = s.Dec,
                CreaterName = NameOf(s.CreaterId),
                AddDate = s.AddDate,
                IsActive = s.IsActive
            }).ToList()));
            api.Add("/api/Courseware/AddSeries", AddSeries);
            api.Add("/api/Courseware/UpdateSeries", UpdateSeries);
            api.Add("/api/Courseware/DelSeries", r => SetActive((string)r.Json()["Id"], 0));
            api.Add("/api/Courseware/ResumeSeries", r => SetActive(JsonConvert.DeserializeObject<string>(r.Body), 1));
            api.Add("/api/Courseware/GetSchoolCoursewareNum", r => ApiReply.Ok(Filter(r).Count()));
            api.Add("/api/Courseware/GetSchoolCourseware", r => ApiReply.Ok(r.Page(Filter(r)).Select(c => new
            {
                Id = c.Id,
                CoursewareName = c.Name,
                GradeId = c.GradeId,
                GradeName = CatalogName(GradeNames, c.GradeId),
                SubjectId = c.SubjectId,
                SubjectName = CatalogName(SubjectNames, c.SubjectId),
                SeriesId = c.SeriesId,
                SeriesName = SeriesName(c.SeriesId),
                CoverImg = db.Url(c.CoverImg),
                AddDate = c.AddDate,
                AdderName = NameOf(c.AdderId),
                AuthorType = AuthorType(c.AuthorId)
            }).ToList()));
            api.Add("/api/Courseware/GetCourseInfo", GetCourseInfo);
            api.Add("/api/Courseware/AddCourseware", AddCourseware);
            api.Add("/api/Courseware/UpdateCourseware", UpdateCourseware);
            api.Add("/api/Courseware/CopyCourseware", CopyCourseware);
            // 删除只删本园原创的课件，移除只移除复制引用来的课件
            api.Add("/api/Courseware/DelCourseware", r => Drop(JsonConvert.DeserializeObject<string>(r.Body), 0));
            api.Add("/api/Courseware/RemoveCourseware", r => Drop(JsonConvert.DeserializeObject<string>(r.Body), 1));
        }

        #region 目录与名称
        static object Dic(string id, string name)
        {
            return new { Id = id, DicName = name };
        }

        static List<object> Catalog(string[] names, bool containAll)
        {
            var list = names.Select((n, i) => Dic((i + 1).ToString(), n)).ToList();
            if (containAll) list.Insert(0, Dic(string.Empty, "全部"));
            return list;
        }

        static string CatalogName(string[] names, string id)
        {
            int i;
            return int.TryParse(id, out i) && i >= 1 && i <= names.Length ? names[i - 1] : string.Empty;
        }

        string SeriesName(string id)
        {
            var s = series.FirstOrDefault(x => x.Id == id);
            return s == null ? string.Empty : s.Name;
        }

        string NameOf(string accountId)
        {
            var a = db.FindAccount(accountId);
            return a == null ? string.Empty : a.TeacherName;
        }

        /// <summary>
        /// 0 校内作者（本园的账号），1 校外作者
        /// </summary>
        int AuthorType(string accountId)
        {
            return db.FindAccount(accountId) != null ? 0 : 1;
        }
        #endregion

        #region 系列
        /// <summary>
        /// 学校的系列，新加的在前
        /// </summary>
        IEnumerable<Series> SeriesOf(string schoolId)
        {
            return series.AsEnumerable().Reverse().Where(s => s.SchoolId == schoolId);
        }

        /// <summary>
        /// 课件列表的系列筛选：“全部”及该来源的课件所属的系列（不限来源时为学校的全部系列）
        /// </summary>
        ApiReply GetSchoolSeries(ApiRequest r)
        {
            string sourceId = r["sourceId"];
            var list = SeriesOf(r["schoolId"]).Where(s => string.IsNullOrEmpty(sourceId) || courses.Any(c => c.SeriesId == s.Id && InSource(c, sourceId)))
                .Select(s => Dic(s.Id, s.Name)).ToList();
            list.Insert(0, Dic(string.Empty, "全部"));
            return ApiReply.Ok(list);
        }

        /// <summary>
        /// 编辑课件时可选的系列：未作废的；isContainAll 时前面是“无”（不属于系列）
        /// </summary>
        ApiReply GetSchoolSeriesList(ApiRequest r)
        {
            var list = SeriesOf(r["schoolId"]).Where(s => s.IsActive == 1).Select(s => Dic(s.Id, s.Name)).ToList();
            if (r["isContainAll"] == "True") list.Insert(0, Dic(string.Empty, "无"));
            return ApiReply.Ok(list);
        }

        /// <summary>
        /// AddSeriesModel；同一学校的系列不重名
        /// </summary>
        ApiReply AddSeries(ApiRequest r)
        {
            var m = r.Json();
            string id = (string)m["SeriesId"], name = (string)m["SeriesName"], schoolId = (string)m["SchoolId"];
            if (string.IsNullOrEmpty(id) || string.IsNullOrWhiteSpace(name) || series.Any(s => s.Id == id || (s.SchoolId == schoolId && s.Name == name.Trim()))) return ApiReply.Ok(false);
            series.Add(new Series { Id = id, SchoolId = schoolId, Name = name.Trim(), Dec = (string)m["SeriesDec"], CreaterId = (string)m["TeacherId"], AddDate = DateTime.Now });
            return ApiReply.Ok(true);
        }

        ApiReply UpdateSeries(ApiRequest r)
        {
            var m = r.Json();
            string name = (string)m["SeriesName"];
            var s = series.FirstOrDefault(x => x.Id == (string)m["SeriesId"]);
            if (s == null || string.IsNullOrWhiteSpace(name) || series.Any(x => x != s && x.SchoolId == s.SchoolId && x.Name == name.Trim())) return ApiReply.Ok(false);
            s.Name = name.Trim();
            s.Dec = (string)m["SeriesDec"];
            return ApiReply.Ok(true);
        }

        /// <summary>
        /// 作废（0）与恢复（1）
        /// </summary>
        ApiReply SetActive(string id, int isActive)
        {
            var s = series.FirstOrDefault(x => x.Id == id);
            if (s == null) return ApiReply.Ok(false);
            s.IsActive = isActive;
            return ApiReply.Ok(true);
        }
        #endregion

        #region 课程
        static bool InSource(Course c, string sourceId)
        {
            return string.IsNullOrEmpty(sourceId) || (c.SourceType == 1 ? sourceId == CopySource : sourceId == c.SchoolId);
        }

        /// <summary>
        /// 学校课件库中按来源、系列、年级、学科筛选、名称含 searchContent 的课程，新加的在前（空的条件不筛选）
        /// </summary>
        IEnumerable<Course> Filter(ApiRequest r)
        {
            string search = r["searchContent"];
            return courses.AsEnumerable().Reverse().Where(c => c.SchoolId == r["schoolId"] && InSource(c, r["sourceId"])
                && (string.IsNullOrEmpty(r["seriesId"]) || c.SeriesId == r["seriesId"])
                && (string.IsNullOrEmpty(r["gradeId"]) || c.GradeId == r["gradeId"])
                && (string.IsNullOrEmpty(r["subjectId"]) || c.SubjectId == r["subjectId"])
                && (string.IsNullOrEmpty(search) || c.Name.Contains(search)));
        }

        /// <summary>
        /// 答复的文件：路径为完整地址，IsNew 为 0（已在服务器上）
        /// </summary>
        JArray Files(JArray list, params string[] pathFields)
        {
            var files = (JArray)list.DeepClone();
            foreach (var f in files)
            {
                foreach (var field in pathFields) f[field] = db.Url((string)f[field]);
                f["IsNew"] = 0;
            }
            return files;
        }

        /// <summary>
        /// CourseInfoModel；赞、评论、收藏本程序不产生，为 0；使用数为排进课程表的次数
        /// </summary>
        ApiReply GetCourseInfo(ApiRequest r)
        {
            var c = courses.FirstOrDefault(x => x.Id == r["courseId"]);
            if (c == null) return ApiReply.Fail(Status.ParamError, "课程不存在");
            var author = db.FindAccount(c.AuthorId);
            return ApiReply.Ok(new
            {
                Id = c.Id,
                CoursewareName = c.Name,
                CoverImg = db.Url(c.CoverImg),
                GradeId = c.GradeId,
                GradeName = CatalogName(GradeNames, c.GradeId),
                SubjectId = c.SubjectId,
                SubjectName = CatalogName(SubjectNames, c.SubjectId),
                Author = new { AuthorId = c.AuthorId, AuthorType = AuthorType(c.AuthorId), AuthorName = NameOf(c.AuthorId), HeadPhoto = author == null ? null : db.Url(author.HeadPhoto) },
                UseNum = CourseTableRoutes.EntriesOf(db).Count(e => e.CoursewareId == c.Id),
                AddDate = c.AddDate,
                Intro = c.Summary,
                VideoList = Files(c.TeachCaseList, "FilePath", "CoverImg"),
                TeachPlan = c.TeachPlan,
                IsSeries = string.IsNullOrEmpty(c.SeriesId) ? 0 : 1,
                SeriesId = c.SeriesId,
                SeriesName = SeriesName(c.SeriesId),
                IsManage = c.SchoolId == r["schoolId"] ? 1 : 0,
                IsPublish = c.IsPublish,
                IsOriginal = c.SourceType == 0 ? 1 : 0,
                OriginalId = c.OriginalId,
                IsCopy = courses.Any(x => x.OriginalId == c.Id && x.SchoolId == r["schoolId"]) ? 1 : 0,
                // 课件内容由课件编辑器制作，本替身不保存
                HasCourseware = 0,
                ResFileList = Files(c.ResList, "FilePath", "Thumbnail"),
                SourceType = c.SourceType
            });
        }

        /// <summary>
        /// AddCoursewareModel：先建好基本信息，完成（UpdateCourseware）时才发布
        /// </summary>
        ApiReply AddCourseware(ApiRequest r)
        {
            var m = r.Json();
            string id = (string)m["CoursewareId"], name = (string)m["CoursewareName"];
            if (string.IsNullOrEmpty(id) || string.IsNullOrWhiteSpace(name) || courses.Any(c => c.Id == id)) return ApiReply.Ok(false);
            courses.Add(new Course
            {
                Id = id,
                SchoolId = (string)m["SchoolId"],
                Name = name.Trim(),
                GradeId = (string)m["GradeId"],
                SubjectId = (string)m["SubjectId"],
                SeriesId = (string)m["SeriesId"],
                AuthorId = (string)m["TeacherId"],
                AdderId = (string)m["TeacherId"],
                AddDate = DateTime.Now
            });
            return ApiReply.Ok(true);
        }

        /// <summary>
        /// UpdateCoursewareModel：ResList、TeachCaseList 为完整的新列表；没换封面时 CoverImg 为空，保留原封面
        /// </summary>
        ApiReply UpdateCourseware(ApiRequest r)
        {
            var m = r.Json();
            var c = courses.FirstOrDefault(x => x.Id == (string)m["CoursewareId"]);
            if (c == null) return ApiReply.Ok(false);
            c.Name = (string)m["CoursewareName"] ?? c.Name;
            c.GradeId = (string)m["GradeId"];
            c.SubjectId = (string)m["SubjectId"];
            c.SeriesId = (string)m["SeriesId"];
            c.Summary = (string)m["Summary"];
            c.TeachPlan = (string)m["TeachPlanContent"];
            if (!string.IsNullOrEmpty((string)m["CoverImg"])) c.CoverImg = (string)m["CoverImg"];
            c.ResList = m["ResList"] as JArray ?? new JArray();
            c.TeachCaseList = m["TeachCaseList"] as JArray ?? new JArray();
            c.IsPublish = 1;
            return ApiReply.Ok(true);
        }

        ApiReply Drop(string id, int sourceType)
        {
            return ApiReply.Ok(courses.RemoveAll(c => c.Id == id && c.SourceType == sourceType) > 0);
        }

        /// <summary>
        /// CopyModel：把课程复制引用到学校的课件库（同一课程在一个学校只引用一次）
        /// </summary>
        ApiReply CopyCourseware(ApiRequest r)
        {
            var m = r.Json();
            string schoolId = (string)m["SchoolId"];
            var c = courses.FirstOrDefault(x => x.Id == (string)m["CourseId"]);
            if (c == null) return ApiReply.Ok(false);
            string originalId = c.OriginalId ?? c.Id;
            if (courses.Any(x => x.OriginalId == originalId && x.SchoolId == schoolId)) return ApiReply.Ok(false);
            courses.Add(new Course
            {
                Id = Store.NewId(),
                SchoolId = schoolId,
                Name = c.Name,
                GradeId = c.GradeId,
                SubjectId = c.SubjectId,
                SeriesId = c.SchoolId == schoolId ? c.SeriesId : null,
                AuthorId = c.AuthorId,
                AdderId = (string)m["AdderId"],
                CoverImg = c.CoverImg,
                Summary = c.Summary,
                TeachPlan = c.TeachPlan,
                OriginalId = originalId,
                SourceType = 1,
                IsPublish = c.IsPublish,
                AddDate = DateTime.Now,
                ResList = (JArray)c.ResList.DeepClone(),
                TeachCaseList = (JArray)c.TeachCaseList.DeepClone()
            });
            return ApiReply.Ok(true);
        }
        #endregion
    }
}
