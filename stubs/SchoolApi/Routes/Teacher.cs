// 学校 Web API 的替身（stand-in）：/api/Teacher 教师（Store.Accounts 的账号）列表与详情、新增与修改、调班、离园与恢复、部门、角色与班级职务。
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SchoolApi.Routes
{
    public class TeacherRoutes : IRoutes
    {
        Store db;
        BaseInfo data;

        public void Register(ApiServer api)
        {
            db = api.Store;
            data = BaseInfo.Of(db);
            api.Add("/api/Teacher/GetTeacherList", GetTeacherList);
            api.Add("/api/Teacher/GetTeacherInfo", GetTeacherInfo);
            api.Add("/api/Teacher/GetTeacherInfoForUpdate", GetTeacherInfoForUpdate);
            api.Add("/api/Teacher/GetSamePhoneTeacher", r =>
            {
                var a = db.Accounts.FirstOrDefault(x => x.Id != r["teacherId"] && x.Phone == r["phone"]);
                return ApiReply.Ok(a == null ? string.Empty : "该手机号码已被教师 " + a.TeacherName + " 使用");
            });
            api.Add("/api/Teacher/AddTeacher", r => ApiReply.Ok(SaveTeacher(r.Json(), true)));
            api.Add("/api/Teacher/UpdateTeacherInfo", r => ApiReply.Ok(SaveTeacher(r.Json(), false)));
            api.Add("/api/Teacher/ChangeTeacherClass", ChangeTeacherClass);
            api.Add("/api/Teacher/LeaveTeacher", LeaveTeacher);
            api.Add("/api/Teacher/RestoreTeacher", RestoreTeacher);
            api.Add("/api/Teacher/ResetTeacherPassword", ResetTeacherPassword);
            // 当前学年的班级，前面是“无”（Id 为空，即不分班）
            api.Add("/api/Teacher/GetClassListForSelect", r => ApiReply.Ok(new[] { new { Id = string.Empty, DicName = "无" } }
                .Concat(data.ClassesOf(db.School.CurrentYearId, null).Select(c => new { Id = c.Id, DicName = c.Name })).ToList()));
            api.Add("/api/Teacher/GetClassPositionList", r => ApiReply.Ok(BaseInfo.Positions.Select((p, i) => new { Id = (i + 1).ToString(), DicName = p }).ToList()));
            // isContainNull 时前面是“无”
            api.Add("/api/Teacher/GetRoleList", r =>
            {
                var list = db.Roles.Select(x => new { Id = x.Id, DicName = x.RoleName }).ToList();
                if (r["isContainNull"] == "True") list.Insert(0, new { Id = string.Empty, DicName = "无" });
                return ApiReply.Ok(list);
            });
            api.Add("/api/Teacher/GetDepartmentList", r => ApiReply.Ok(db.Departments.Select((d, i) => new
            {
                Id = d.Id, DepartmentName = d.DepartmentName, OrderNum = i + 1, TeacherNum = db.Accounts.Count(a => a.DepartmentId == d.Id)
            }).ToList()));
            api.Add("/api/Teacher/GetDepartmentListForSelect", r => ApiReply.Ok(db.Departments.Select(d => new { Id = d.Id, DicName = d.DepartmentName }).ToList()));
            api.Add("/api/Teacher/AddSchoolDepartment", AddSchoolDepartment);
            api.Add("/api/Teacher/UpdateDepartmentName", UpdateDepartmentName);
            api.Add("/api/Teacher/DelDepartment", DelDepartment);
            api.Add("/api/Teacher/UpdateDepartmentSort", UpdateDepartmentSort);
        }

        string NameOf<T>(IEnumerable<T> list, Func<T, bool> match, Func<T, string> name) where T : class
        {
            var x = list.FirstOrDefault(match);
            return x == null ? null : name(x);
        }

        #region 列表与详情
        /// <summary>
        /// 有班级时列在这个班任职过的教师（status 1 在班，2 离班，0 全部）；班级为空时列全园教师（status 1 在职，2 离职，0 全部）；
        /// searchContent 按姓名或手机号码找；班级名称为在这个学年现在所在的班
        /// </summary>
        ApiReply GetTeacherList(ApiRequest r)
        {
            string classId = r["classId"], yearId = r["yearId"], search = r["searchContent"];
            int status = r.Int("status");
            var rows = db.Accounts.Select(a =>
            {
                var t = data.TeacherOf(a);
                int current = t.Status;
                if (!string.IsNullOrEmpty(classId))
                {
                    var records = data.TeacherClasses.Where(x => x.TeacherId == a.Id && x.ClassId == classId).ToList();
                    current = records.Count == 0 ? -1 : records.Any(x => x.EndDate == null) ? 0 : 2;
                }
                return new { Account = a, Teacher = t, CurrentStatus = current };
            }).Where(x => x.CurrentStatus >= 0 && (status == 0 || (status == 1) == (x.CurrentStatus == 0))
                && (string.IsNullOrEmpty(search) || x.Account.TeacherName.Contains(search) || (x.Account.Phone ?? string.Empty).Contains(search)));
            return ApiReply.Ok(rows.Select(x => new
            {
                TeacherId = x.Account.Id,
                GrowingNo = x.Teacher.GrowingNo,
                TeacherName = x.Account.TeacherName,
                Sex = x.Account.Sex,
                Phone = x.Account.Phone,
                RoleName = NameOf(db.Roles, o => o.Id == x.Account.RoleId, o => o.RoleName),
                IsSuperAdmin = x.Account.IsSuperAdmin,
                DepartmentName = NameOf(db.Departments, o => o.Id == x.Account.DepartmentId, o => o.DepartmentName),
                ClassName = string.Join(",", data.CurrentClassesOf(x.Account.Id).Select(c => data.ClassOf(c.ClassId)).Where(c => data.GradeOf(c).YearId == yearId).Select(c => c.Name)),
                CurrentStatus = x.CurrentStatus,
                AddDate = x.Teacher.AddDate,
                IsManage = 1
            }).ToList());
        }

        /// <summary>
        /// TeacherInfoModel，任职过的班级按开始日期排
        /// </summary>
        ApiReply GetTeacherInfo(ApiRequest r)
        {
            var a = db.FindAccount(r["teacherId"]);
            if (a == null) return ApiReply.Fail(Status.ParamError, "教师不存在");
            var t = data.TeacherOf(a);
            var current = data.CurrentClassesOf(a.Id);
            return ApiReply.Ok(new
            {
                TeacherId = a.Id,
                GrowingNo = t.GrowingNo,
                TeacherName = a.TeacherName,
                Sex = a.Sex,
                Phone = a.Phone,
                HeadPhoto = db.Url(a.HeadPhoto),
                ClassName = string.Join(",", current.Select(x => data.ClassOf(x.ClassId).Name)),
                DepartmentName = NameOf(db.Departments, o => o.Id == a.DepartmentId, o => o.DepartmentName),
                RoleName = NameOf(db.Roles, o => o.Id == a.RoleId, o => o.RoleName),
                DutyName = !string.IsNullOrEmpty(t.SchoolDutyName) ? t.SchoolDutyName : string.Join(",", current.Select(x => BaseInfo.PositionName(x.PositionId))),
                ClassList = data.TeacherClasses.Where(x => x.TeacherId == a.Id).OrderBy(x => x.StartDate).Select(x =>
                {
                    var c = data.ClassOf(x.ClassId);
                    return new
                    {
                        SchoolId = db.School.Id, SchoolName = db.School.Name, DutyName = BaseInfo.PositionName(x.PositionId),
                        YearName = data.Years.First(y => y.Id == data.GradeOf(c).YearId).Name, ClassName = c.Name, StartDate = x.StartDate, EndDate = x.EndDate
                    };
                }).ToList()
            });
        }

        /// <summary>
        /// AddTeacherModel，班级为现在所在的第一个班
        /// </summary>
        ApiReply GetTeacherInfoForUpdate(ApiRequest r)
        {
            var a = db.FindAccount(r["teacherId"]);
            if (a == null) return ApiReply.Fail(Status.ParamError, "教师不存在");
            var c = data.CurrentClassesOf(a.Id).FirstOrDefault();
            return ApiReply.Ok(new
            {
                TeacherId = a.Id, TeacherName = a.TeacherName, Sex = a.Sex, SchoolId = db.School.Id, DepartmentId = a.DepartmentId,
                SchoolDutyName = data.TeacherOf(a).SchoolDutyName, ClassId = c == null ? string.Empty : c.ClassId,
                ClassPositionId = c == null ? 0 : c.PositionId, RoleId = a.RoleId, Phone = a.Phone
            });
        }
        #endregion

        #region 新增与修改
        /// <summary>
        /// AddTeacherModel：新增（账号名为手机号码，没有时为成长记录编号；默认密码）或修改；手机号码已被其他教师用的不存
        /// </summary>
        bool SaveTeacher(JObject m, bool isNew)
        {
            string id = (string)m["TeacherId"], phone = (string)m["Phone"];
            var a = db.FindAccount(id);
            if ((a != null) == isNew || string.IsNullOrWhiteSpace((string)m["TeacherName"])
                || (!string.IsNullOrEmpty(phone) && db.Accounts.Any(x => x.Id != id && x.Phone == phone))) return false;
            if (isNew)
            {
                a = new Account { Id = id, Password = BaseInfo.DefaultPassword };
                db.Accounts.Add(a);
                a.LoginName = string.IsNullOrEmpty(phone) ? data.TeacherOf(a).GrowingNo : phone;
            }
            a.TeacherName = (string)m["TeacherName"];
            a.Sex = (string)m["Sex"];
            a.Phone = phone;
            a.DepartmentId = (string)m["DepartmentId"];
            a.RoleId = (string)m["RoleId"];
            data.TeacherOf(a).SchoolDutyName = (string)m["SchoolDutyName"];
            string classId = (string)m["ClassId"];
            int positionId = (int)m["ClassPositionId"];
            if (isNew && data.ClassOf(classId) != null)
                data.TeacherClasses.Add(new TeacherClass { TeacherId = id, ClassId = classId, PositionId = positionId, StartDate = DateTime.Now });
            else
                data.CurrentClassesOf(id).Where(x => x.ClassId == classId).ToList().ForEach(x => x.PositionId = positionId);
            return true;
        }

        /// <summary>
        /// AddTeacherClassModel：结束现在的班，进新班（Id 为空时只离班）
        /// </summary>
        ApiReply ChangeTeacherClass(ApiRequest r)
        {
            var m = r.Json();
            var a = db.FindAccount((string)m["TeacherId"]);
            if (a == null) return ApiReply.Ok(false);
            var date = (DateTime)m["ChangeDate"];
            data.CurrentClassesOf(a.Id).ForEach(x => x.EndDate = date);
            var c = data.ClassOf((string)m["NewClassId"]);
            if (c != null) data.TeacherClasses.Add(new TeacherClass { TeacherId = a.Id, ClassId = c.Id, PositionId = (int)m["PositionId"], StartDate = date });
            return ApiReply.Ok(true);
        }

        /// <summary>
        /// LeaveTeacherModel：离职，同时离开现在的班
        /// </summary>
        ApiReply LeaveTeacher(ApiRequest r)
        {
            var m = r.Json();
            var a = db.FindAccount((string)m["TeacherId"]);
            if (a == null) return ApiReply.Ok(false);
            data.TeacherOf(a).Status = 1;
            data.CurrentClassesOf(a.Id).ForEach(x => x.EndDate = (DateTime)m["LeaveDate"]);
            return ApiReply.Ok(true);
        }

        /// <summary>
        /// RestoreTeacherModel，答复 E_Restore_Status：0 成功，1 已入新园（属于别的幼儿园），2 失败
        /// </summary>
        ApiReply RestoreTeacher(ApiRequest r)
        {
            var m = r.Json();
            var a = db.FindAccount((string)m["TeacherId"]);
            if (a == null) return ApiReply.Ok(2);
            if ((string)m["SchoolId"] != db.School.Id) return ApiReply.Ok(1);
            data.TeacherOf(a).Status = 0;
            return ApiReply.Ok(0);
        }

        /// <summary>
        /// 正文为教师 Id：密码重置为默认密码
        /// </summary>
        ApiReply ResetTeacherPassword(ApiRequest r)
        {
            var a = db.FindAccount(JsonConvert.DeserializeObject<string>(r.Body));
            if (a == null) return ApiReply.Ok(false);
            a.Password = BaseInfo.DefaultPassword;
            return ApiReply.Ok(true);
        }
        #endregion

        #region 部门（排序即 Store.Departments 中的次序）
        /// <summary>
        /// AddSchoolDepartmentModel；重名的不加
        /// </summary>
        ApiReply AddSchoolDepartment(ApiRequest r)
        {
            var m = r.Json();
            string name = (string)m["DepartmentName"];
            if (string.IsNullOrWhiteSpace(name) || db.Departments.Any(d => d.DepartmentName == name)) return ApiReply.Ok(false);
            db.Departments.Add(new Department { Id = (string)m["Id"], DepartmentName = name });
            return ApiReply.Ok(true);
        }

        ApiReply UpdateDepartmentName(ApiRequest r)
        {
            var m = r.Json();
            var d = db.Departments.FirstOrDefault(x => x.Id == (string)m["departmentId"]);
            string name = (string)m["departmentName"];
            if (d == null || string.IsNullOrWhiteSpace(name) || db.Departments.Any(x => x != d && x.DepartmentName == name)) return ApiReply.Ok(false);
            d.DepartmentName = name;
            return ApiReply.Ok(true);
        }

        /// <summary>
        /// {departmentId, changeDepartmentId, userId}：部门的教师转到 changeDepartmentId，再删除部门
        /// </summary>
        ApiReply DelDepartment(ApiRequest r)
        {
            var m = r.Json();
            string id = (string)m["departmentId"];
            if (db.Departments.RemoveAll(d => d.Id == id) == 0) return ApiReply.Ok(false);
            db.Accounts.Where(a => a.DepartmentId == id).ToList().ForEach(a => a.DepartmentId = (string)m["changeDepartmentId"]);
            return ApiReply.Ok(true);
        }

        /// <summary>
        /// {departmentId, orderNum}：把部门移到第 orderNum 位
        /// </summary>
        ApiReply UpdateDepartmentSort(ApiRequest r)
        {
            var m = r.Json();
            var d = db.Departments.FirstOrDefault(x => x.Id == (string)m["departmentId"]);
            int index = (int)m["orderNum"] - 1;
            if (d == null || index < 0 || index >= db.Departments.Count) return ApiReply.Ok(false);
            db.Departments.Remove(d);
            db.Departments.Insert(index, d);
            return ApiReply.Ok(true);
        }
        #endregion
    }
}
