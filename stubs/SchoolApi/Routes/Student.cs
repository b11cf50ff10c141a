// 学校 Web API 的替身（stand-in）：/api/Student 幼儿列表与详情、新增、关系人、调班、毕业与退学。
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SchoolApi.Routes
{
    public class StudentRoutes : IRoutes
    {
        BaseInfo data;

        public void Register(ApiServer api)
        {
            data = BaseInfo.Of(api.Store);
            api.Add("/api/Student/GetStudentList", GetStudentList);
            api.Add("/api/Student/GetStudentInfo", GetStudentInfo);
            api.Add("/api/Student/AddStudent", AddStudent);
            api.Add("/api/Student/UpdateStudentInfo", UpdateStudentInfo);
            api.Add("/api/Student/AddRelation", r => ApiReply.Ok(AddRelation(r.Json())));
            api.Add("/api/Student/UpdatePhone", UpdatePhone);
            api.Add("/api/Student/UpdateRelationName", UpdateRelationName);
            api.Add("/api/Student/UpdateUserPwd", UpdateUserPwd);
            api.Add("/api/Student/SetMainRelation", SetMainRelation);
            api.Add("/api/Student/RelieveRelation", r => SetRelationDel(r, 1));
            api.Add("/api/Student/ReRelation", r => SetRelationDel(r, 0));
            api.Add("/api/Student/JoinNewClass", r => ApiReply.Ok(JoinNewClass(r.Json())));
            api.Add("/api/Student/BatchJoinNewClass", r => ApiReply.Ok(JArray.Parse(r.Body).Select(JoinNewClass).ToList().All(ok => ok)));
            api.Add("/api/Student/Graduation", r => ApiReply.Ok(Leave(r.Json(), 2)));
            api.Add("/api/Student/BatchGraduation", r => ApiReply.Ok(JArray.Parse(r.Body).Select(m => Leave(m, 2)).ToList().All(ok => ok)));
            api.Add("/api/Student/LeaveSchool", r => ApiReply.Ok(Leave(r.Json(), 3)));
        }

        Student StudentOf(string id)
        {
            return data.Students.FirstOrDefault(s => s.Id == id);
        }

        Relation RelationOf(ApiRequest r)
        {
            string id = JsonConvert.DeserializeObject<string>(r.Body);
            return data.Relations.FirstOrDefault(x => x.Id == id);
        }

        #region 列表与详情
        /// <summary>
        /// 有班级时列这个班的记录（status "1" 只列在班的，否则连同已离开的，状态为离开的原因）；
        /// 班级为空（未分班）时列现在不在任何班的正常幼儿；searchContent 按姓名找
        /// </summary>
        ApiReply GetStudentList(ApiRequest r)
        {
            string classId = r["classId"], search = r["searchContent"];
            IEnumerable<StudentClass> rows = string.IsNullOrEmpty(classId)
                ? data.Students.Where(s => s.Status == 0 && data.CurrentClassOf(s.Id) == null).Select(s => new StudentClass { StudentId = s.Id })
                : data.StudentClasses.Where(x => x.ClassId == classId && (r["status"] != "1" || x.EndDate == null));
            return ApiReply.Ok(rows.Select(x => new { Row = x, Student = StudentOf(x.StudentId) })
                .Where(x => string.IsNullOrEmpty(search) || x.Student.Name.Contains(search))
                .OrderBy(x => x.Row.StudentNo).Select(x =>
                {
                    var relation = data.MainRelationOf(x.Student.Id);
                    var parent = data.ParentOf(relation);
                    var c = data.ClassOf(x.Row.ClassId);
                    return new
                    {
                        Id = x.Student.Id,
                        StudentNo = x.Row.StudentNo == 0 ? string.Empty : x.Row.StudentNo.ToString(),
                        StudentName = x.Student.Name,
                        Sex = x.Student.Sex,
                        Birthday = x.Student.Birthday,
                        MainParent = relation == null ? null : relation.RelationName + " " + parent.Phone,
                        ClassName = c == null ? null : c.Name,
                        Status = x.Row.EndDate == null ? 0 : x.Row.Status,
                        IsAllowManage = 1
                    };
                }).ToList());
        }

        /// <summary>
        /// StudentInfoModel：关系人（含已解除的）与所在过的班级（在班的结束日期为学年结束日期）
        /// </summary>
        ApiReply GetStudentInfo(ApiRequest r)
        {
            var s = StudentOf(r["studentId"]);
            if (s == null) return ApiReply.Fail(Status.ParamError, "幼儿不存在");
            return ApiReply.Ok(new
            {
                GrowingNo = s.GrowingNo,
                StudentId = s.Id,
                StudentName = s.Name,
                Sex = s.Sex,
                Birthday = s.Birthday,
                HeadPhoto = data.Db.Url(s.HeadPhoto),
                RelationList = data.Relations.Where(x => x.StudentId == s.Id).Select(x =>
                {
                    var parent = data.ParentOf(x);
                    return new
                    {
                        GrowingNo = parent.GrowingNo, UserId = x.UserId, RelationId = x.Id, RelationName = x.RelationName, Phone = parent.Phone,
                        IsMain = x.IsMain, RelationDate = x.RelationDate, CardNo = x.CardNo, DeviceNum = 0, IsDel = x.IsDel
                    };
                }).ToList(),
                ClassList = data.StudentClasses.Where(x => x.StudentId == s.Id).OrderBy(x => x.StartDate).Select(x =>
                {
                    var c = data.ClassOf(x.ClassId);
                    return new
                    {
                        StudentClassId = x.Id, StudentNo = x.StudentNo, StudentId = s.Id, ClassId = c.Id, SchoolName = data.Db.School.Name, ClassName = c.Name,
                        StartDate = x.StartDate, EndDate = x.EndDate ?? data.Years.First(y => y.Id == data.GradeOf(c).YearId).EndDate
                    };
                }).ToList()
            });
        }
        #endregion

        #region 新增与修改
        /// <summary>
        /// AddStudentModel，答复 AddStudentResultModel；同 Id 或同名同生日的正常幼儿已有时不加
        /// </summary>
        ApiReply AddStudent(ApiRequest r)
        {
            var m = r.Json();
            string id = (string)m["Id"], name = (string)m["StudentName"];
            var birthday = (DateTime)m["Birthday"];
            if (string.IsNullOrWhiteSpace(name)) return ApiReply.Ok(new { IsSuccess = false, Msg = "请输入幼儿姓名" });
            if (StudentOf(id) != null || data.Students.Any(s => s.Status == 0 && s.Name == name && s.Birthday.Date == birthday.Date))
                return ApiReply.Ok(new { IsSuccess = false, Msg = "该幼儿已存在" });
            var student = new Student { Id = id, Name = name, Sex = (string)m["Sex"], Birthday = birthday, JoinDate = (DateTime)m["JoinDate"], GrowingNo = data.NextNo() };
            data.Students.Add(student);
            var c = data.ClassOf((string)m["ClassId"]);
            if (c != null) AddToClass(student, c.Id, student.JoinDate);
            foreach (JObject relation in m["RelationList"] ?? new JArray()) AddRelation(relation);
            return ApiReply.Ok(new { IsSuccess = true, Msg = "添加成功" });
        }

        ApiReply UpdateStudentInfo(ApiRequest r)
        {
            var m = r.Json();
            var s = StudentOf((string)m["StudentId"]);
            if (s == null || string.IsNullOrWhiteSpace((string)m["StudentName"])) return ApiReply.Ok(false);
            s.Name = (string)m["StudentName"];
            s.Sex = (string)m["Sex"];
            s.Birthday = (DateTime)m["Birthday"];
            return ApiReply.Ok(true);
        }
        #endregion

        #region 关系人
        /// <summary>
        /// AddRelationModel；同一幼儿的称呼不能重复；同一手机号码为同一家长账号；新的主要联系人取代原来的
        /// </summary>
        bool AddRelation(JToken m)
        {
            string studentId = (string)m["StudentId"], name = (string)m["RelationName"], phone = (string)m["Phone"];
            if (StudentOf(studentId) == null || string.IsNullOrWhiteSpace(name) || data.Relations.Any(x => x.StudentId == studentId && x.IsDel == 0 && x.RelationName == name)) return false;
            var parent = data.ParentByPhone(phone);
            int isMain = (int)m["IsMain"] == 1 ? 1 : 0;
            if (isMain == 1) data.Relations.Where(x => x.StudentId == studentId).ToList().ForEach(x => x.IsMain = 0);
            data.Relations.Add(new Relation { Id = Store.NewId(), StudentId = studentId, UserId = parent.Id, RelationName = name, IsMain = isMain, RelationDate = DateTime.Now });
            return true;
        }

        /// <summary>
        /// {userId, phone}：家长的手机号码，已被其他家长用的不改
        /// </summary>
        ApiReply UpdatePhone(ApiRequest r)
        {
            var m = r.Json();
            var parent = data.Parents.FirstOrDefault(p => p.Id == (string)m["userId"]);
            string phone = (string)m["phone"];
            if (parent == null || data.Parents.Any(p => p != parent && !string.IsNullOrEmpty(phone) && p.Phone == phone)) return ApiReply.Ok(false);
            parent.Phone = phone;
            return ApiReply.Ok(true);
        }

        /// <summary>
        /// {relationId, relationName}：同一幼儿的其他关系人已用的称呼不改
        /// </summary>
        ApiReply UpdateRelationName(ApiRequest r)
        {
            var m = r.Json();
            var relation = data.Relations.FirstOrDefault(x => x.Id == (string)m["relationId"]);
            string name = (string)m["relationName"];
            if (relation == null || string.IsNullOrWhiteSpace(name) || data.Relations.Any(x => x != relation && x.StudentId == relation.StudentId && x.IsDel == 0 && x.RelationName == name)) return ApiReply.Ok(false);
            relation.RelationName = name;
            return ApiReply.Ok(true);
        }

        /// <summary>
        /// 正文为家长账号 Id：密码重置为默认密码
        /// </summary>
        ApiReply UpdateUserPwd(ApiRequest r)
        {
            string id = JsonConvert.DeserializeObject<string>(r.Body);
            var parent = data.Parents.FirstOrDefault(p => p.Id == id);
            if (parent == null) return ApiReply.Ok(false);
            parent.Password = BaseInfo.DefaultPassword;
            return ApiReply.Ok(true);
        }

        /// <summary>
        /// 正文为关系 Id：设为主要联系人（已解除的不行），同一幼儿的其他关系人不再是
        /// </summary>
        ApiReply SetMainRelation(ApiRequest r)
        {
            var relation = RelationOf(r);
            if (relation == null || relation.IsDel == 1) return ApiReply.Ok(false);
            data.Relations.Where(x => x.StudentId == relation.StudentId).ToList().ForEach(x => x.IsMain = 0);
            relation.IsMain = 1;
            return ApiReply.Ok(true);
        }

        /// <summary>
        /// 正文为关系 Id：解除（isDel 1，主要联系人不能解除）或恢复（isDel 0）
        /// </summary>
        ApiReply SetRelationDel(ApiRequest r, int isDel)
        {
            var relation = RelationOf(r);
            if (relation == null || (isDel == 1 && relation.IsMain == 1)) return ApiReply.Ok(false);
            relation.IsDel = isDel;
            return ApiReply.Ok(true);
        }
        #endregion

        #region 调班、毕业与退学
        void AddToClass(Student s, string classId, DateTime date)
        {
            int no = data.StudentClasses.Where(x => x.ClassId == classId).Select(x => x.StudentNo).DefaultIfEmpty(0).Max() + 1;
            data.StudentClasses.Add(new StudentClass { Id = Store.NewId(), StudentId = s.Id, ClassId = classId, StudentNo = no, StartDate = date });
        }

        /// <summary>
        /// 结束幼儿现在所在班的记录，status 为原因
        /// </summary>
        void EndClass(Student s, DateTime date, int status)
        {
            var current = data.CurrentClassOf(s.Id);
            if (current == null) return;
            current.EndDate = date;
            current.Status = status;
        }

        /// <summary>
        /// JoinNewClassModel：调班（原班记为调班）或恢复已离园的幼儿，都进新班
        /// </summary>
        bool JoinNewClass(JToken m)
        {
            var s = StudentOf((string)m["StudentId"]);
            var c = data.ClassOf((string)m["NewClassId"]);
            if (s == null || c == null) return false;
            var date = (DateTime)m["JoinDate"];
            EndClass(s, date, 4);
            AddToClass(s, c.Id, date);
            s.Status = 0;
            return true;
        }

        /// <summary>
        /// LeaveSchoolModel：在园幼儿毕业（2）或退学（3）
        /// </summary>
        bool Leave(JToken m, int status)
        {
            var s = StudentOf((string)m["StudentId"]);
            if (s == null || s.Status != 0) return false;
            EndClass(s, (DateTime)m["LeaveDate"], status);
            s.Status = status;
            return true;
        }
        #endregion
    }
}
