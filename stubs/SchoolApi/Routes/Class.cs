// 学校 Web API 的替身（stand-in）：/api/Class 年级与班级、班级的幼儿与教师报表，以及年级、班级筛选列表。
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace SchoolApi.Routes
{
    public class ClassRoutes : IRoutes
    {
        BaseInfo data;

        public void Register(ApiServer api)
        {
            data = BaseInfo.Of(api.Store);
            api.Add("/api/Class/GetGradeList", r => ApiReply.Ok(GradesOf(r["yearId"]).Select(g => new
            {
                GradeId = g.Id, GradeName = g.Name, GradeLevel = g.Level, ClassNum = data.Classes.Count(c => c.GradeId == g.Id), Tag = g.Level.ToString()
            }).ToList()));
            api.Add("/api/Class/AddGrade", AddGrade);
            api.Add("/api/Class/UpdateGradeName", UpdateGradeName);
            api.Add("/api/Class/DelGrade", DelGrade);
            api.Add("/api/Class/GetClassList", GetClassList);
            api.Add("/api/Class/GetSuggestClassInfo", GetSuggestClassInfo);
            api.Add("/api/Class/AddClass", AddClass);
            api.Add("/api/Class/UpdateClassName", UpdateClassName);
            api.Add("/api/Class/DelClass", DelClass);
            api.Add("/api/Class/GetStudentListGroupList", GetStudentListGroupList);
            api.Add("/api/Class/GetTeacherListReport", GetTeacherListReport);
            // DicModel 列表，isContainAll 时前面加“全部”（Id 为空，年级的 Tag 为年级类型，全部为 0）
            api.Add("/api/Filter/GetGradeListForFilter", r => ApiReply.Ok(All(r, "0").Concat(GradesOf(r["yearId"])
                .Select(g => new { Id = g.Id, DicName = g.Name, Tag = g.Level.ToString() })).ToList()));
            api.Add("/api/Filter/GetClassListForFilter", r => ApiReply.Ok(All(r, null).Concat(data.ClassesOf(r["yearId"], r["gradeId"])
                .Select(c => new { Id = c.Id, DicName = c.Name, Tag = (string)null })).ToList()));
        }

        static IEnumerable<object> All(ApiRequest r, string tag)
        {
            if (r["isContainAll"] == "True") yield return new { Id = string.Empty, DicName = "全部", Tag = tag };
        }

        IEnumerable<Grade> GradesOf(string yearId)
        {
            return data.Grades.Where(g => g.YearId == yearId).OrderBy(g => g.Level);
        }

        #region 年级
        /// <summary>
        /// E_AddGrade_Status：0 添加失败，1 添加成功，2 名称重复，3 必须以班结尾
        /// </summary>
        int CheckGradeName(string yearId, string gradeId, string name)
        {
            if (string.IsNullOrWhiteSpace(name) || !name.EndsWith("班")) return 3;
            return data.Grades.Any(g => g.YearId == yearId && g.Id != gradeId && g.Name == name) ? 2 : 1;
        }

        /// <summary>
        /// AddGradeModel；学年里已有的年级类型不能再加
        /// </summary>
        ApiReply AddGrade(ApiRequest r)
        {
            var m = r.Json();
            var g = new Grade { Id = (string)m["GradeId"], YearId = (string)m["YearId"], Name = (string)m["GradeName"], Level = (int)m["GradeLevel"] };
            int status = CheckGradeName(g.YearId, g.Id, g.Name);
            if (status == 1 && (data.Years.All(y => y.Id != g.YearId) || g.Level < 1 || g.Level > 5 || data.Grades.Any(x => x.YearId == g.YearId && x.Level == g.Level))) status = 0;
            if (status == 1) data.Grades.Add(g);
            return ApiReply.Ok(status);
        }

        /// <summary>
        /// {gradeId, gradeName}，答复 E_AddGrade_Status 的值
        /// </summary>
        ApiReply UpdateGradeName(ApiRequest r)
        {
            var m = r.Json();
            var grade = data.Grades.FirstOrDefault(g => g.Id == (string)m["gradeId"]);
            if (grade == null) return ApiReply.Ok(0);
            int status = CheckGradeName(grade.YearId, grade.Id, (string)m["gradeName"]);
            if (status == 1) grade.Name = (string)m["gradeName"];
            return ApiReply.Ok(status);
        }

        /// <summary>
        /// PubDelModel；有班级的年级不能删除
        /// </summary>
        ApiReply DelGrade(ApiRequest r)
        {
            string id = (string)r.Json()["Id"];
            return ApiReply.Ok(!data.Classes.Any(c => c.GradeId == id) && data.Grades.RemoveAll(g => g.Id == id) > 0);
        }
        #endregion

        #region 班级
        /// <summary>
        /// ClassListModel：教师数与幼儿数为现在在班的
        /// </summary>
        ApiReply GetClassList(ApiRequest r)
        {
            return ApiReply.Ok(data.ClassesOf(r["yearId"], r["gradeId"]).Select(c => new
            {
                ClassId = c.Id,
                ClassName = c.Name,
                GradeName = data.GradeOf(c).Name,
                TeacherNum = data.CurrentTeachersOf(c.Id).Count,
                StudentNum = data.StudentClasses.Count(x => x.ClassId == c.Id && x.EndDate == null),
                OrderNum = c.OrderNum
            }).ToList());
        }

        /// <summary>
        /// AddClassModel：年级里的下一个序号，名称如“小1班”
        /// </summary>
        ApiReply GetSuggestClassInfo(ApiRequest r)
        {
            var grade = data.Grades.FirstOrDefault(g => g.Id == r["gradeId"]);
            if (grade == null) return ApiReply.Fail(Status.ParamError, "年级不存在");
            int orderNum = data.Classes.Where(c => c.GradeId == grade.Id).Select(c => c.OrderNum).DefaultIfEmpty(0).Max() + 1;
            return ApiReply.Ok(new { ClassId = Store.NewId(), ClassName = grade.Name.TrimEnd('班') + orderNum + "班", GradeId = grade.Id, OrderNum = orderNum });
        }

        /// <summary>
        /// 同一学年里的班级名称是否已有
        /// </summary>
        bool IsRepeat(string yearId, string classId, string name)
        {
            return data.ClassesOf(yearId, null).Any(c => c.Id != classId && c.Name == name);
        }

        /// <summary>
        /// AddClassModel，答复 E_AddClass_Status：0 添加失败，1 添加成功，2 名称重复
        /// </summary>
        ApiReply AddClass(ApiRequest r)
        {
            var m = r.Json();
            var grade = data.Grades.FirstOrDefault(g => g.Id == (string)m["GradeId"]);
            string name = (string)m["ClassName"];
            if (grade == null || string.IsNullOrWhiteSpace(name)) return ApiReply.Ok(0);
            if (IsRepeat(grade.YearId, null, name)) return ApiReply.Ok(2);
            data.Classes.Add(new SchoolClass { Id = (string)m["ClassId"] ?? Store.NewId(), GradeId = grade.Id, Name = name, OrderNum = (int)m["OrderNum"] });
            return ApiReply.Ok(1);
        }

        /// <summary>
        /// {classId, className, yearId}，答复 E_AddClass_Status 的值
        /// </summary>
        ApiReply UpdateClassName(ApiRequest r)
        {
            var m = r.Json();
            var c = data.ClassOf((string)m["classId"]);
            string name = (string)m["className"];
            if (c == null || string.IsNullOrWhiteSpace(name)) return ApiReply.Ok(0);
            if (IsRepeat((string)m["yearId"], c.Id, name)) return ApiReply.Ok(2);
            c.Name = name;
            return ApiReply.Ok(1);
        }

        /// <summary>
        /// PubDelModel；有过幼儿的班级不能删除，删除时去掉它的教师任职
        /// </summary>
        ApiReply DelClass(ApiRequest r)
        {
            string id = (string)r.Json()["Id"];
            if (data.StudentClasses.Any(x => x.ClassId == id) || data.Classes.RemoveAll(c => c.Id == id) == 0) return ApiReply.Ok(false);
            data.TeacherClasses.RemoveAll(x => x.ClassId == id);
            return ApiReply.Ok(true);
        }
        #endregion

        #region 报表
        /// <summary>
        /// 正文为班级 Id 列表；每班一项 StudentListReportModel，幼儿按学号排
        /// </summary>
        ApiReply GetStudentListGroupList(ApiRequest r)
        {
            return ApiReply.Ok(JsonConvert.DeserializeObject<List<string>>(r.Body).Select(data.ClassOf).Where(c => c != null).Select(c => new
            {
                ClassName = c.Name,
                StudentList = data.StudentClasses.Where(x => x.ClassId == c.Id && x.EndDate == null).OrderBy(x => x.StudentNo).Select(x =>
                {
                    var s = data.Students.First(y => y.Id == x.StudentId);
                    var relation = data.MainRelationOf(s.Id);
                    var parent = data.ParentOf(relation);
                    return new
                    {
                        StudentNo = x.StudentNo.ToString(),
                        StudentName = s.Name,
                        Sex = s.Sex,
                        Birthday = s.Birthday.ToString("yyyy-MM-dd"),
                        Phone = parent == null ? null : parent.Phone,
                        RelationName = relation == null ? null : relation.RelationName,
                        Note = string.Empty
                    };
                }).ToList()
            }).ToList());
        }

        /// <summary>
        /// 正文为班级 Id 列表；每个现在在这些班任职的教师一项 TeacherListReportModel
        /// </summary>
        ApiReply GetTeacherListReport(ApiRequest r)
        {
            var db = data.Db;
            return ApiReply.Ok(JsonConvert.DeserializeObject<List<string>>(r.Body).SelectMany(data.CurrentTeachersOf).Select(x =>
            {
                var a = db.FindAccount(x.TeacherId);
                var department = db.Departments.FirstOrDefault(d => d.Id == a.DepartmentId);
                return new
                {
                    TeacherName = a.TeacherName,
                    Sex = a.Sex,
                    Phone = a.Phone,
                    Department = department == null ? null : department.DepartmentName,
                    ClassName = data.ClassOf(x.ClassId).Name,
                    ClassPosition = BaseInfo.PositionName(x.PositionId),
                    SchoolName = db.School.Name,
                    Note = string.Empty
                };
            }).ToList());
        }
        #endregion
    }
}
