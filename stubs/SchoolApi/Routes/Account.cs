// 学校 Web API 的替身（stand-in）：/api/Account 登录、令牌、手机验证码、找回密码、绑定手机、账号与个人信息。
using System;
using System.Linq;
using System.Text.RegularExpressions;
using IxroVo.CoreLibrary.PublicLib;

namespace SchoolApi.Routes
{
    public class AccountRoutes : IRoutes
    {
        Store db;

        public void Register(ApiServer api)
        {
            db = api.Store;
            api.Add("/api/Account/Login", Login);
            api.Add("/api/Account/LoginGrowingAdmin", LoginGrowingAdmin);
            api.Add("/api/Account/SendPhoneCode", SendPhoneCode);
            api.Add("/api/Account/SendVoicePhoneCode", SendVoicePhoneCode);
            api.Add("/api/Account/ValidCode", ValidCode);
            api.Add("/api/Account/GetPhoneUser", GetPhoneUser);
            api.Add("/api/Account/UpdatePasswordDirectly", UpdatePasswordDirectly);
            api.Add("/api/Account/BindPhone", BindPhone);
            api.Add("/api/Account/GetNewToken", GetNewToken);
            api.Add("/api/Account/GetTeacherAccountInfo", GetTeacherAccountInfo);
            api.Add("/api/Account/UpdatePassword", UpdatePassword);
            api.Add("/api/Account/GetPersonalInfo", GetPersonalInfo);
            api.Add("/api/Account/UpdatePersonalInfo", UpdatePersonalInfo);
            api.Add("/api/Account/UpdatePersonalPhoto", UpdatePersonalPhoto);
        }

        #region 登录
        /// <summary>
        /// LoginModel：Pwd 为 MD5(密码 + PlatId)；答复 LoginResultModel，LoginStatus 取 E_Login 的值
        /// </summary>
        ApiReply Login(ApiRequest r)
        {
            var m = r.Json();
            string userName = (string)m["UserName"], pwd = (string)m["Pwd"];
            if (string.IsNullOrWhiteSpace(userName) || string.IsNullOrWhiteSpace(pwd)) return ApiReply.Fail(Status.ParamError, "用户名和密码不能为空");
            var a = db.Accounts.FirstOrDefault(x => x.LoginName == userName.Trim());
            if (a == null) return LoginResult(2, "用户不存在");
            if (!string.Equals(MD5EncryptHelper.Encry(a.Password + (string)m["PlatId"]), pwd, StringComparison.OrdinalIgnoreCase)) return LoginResult(3, "密码错误");
            if (db.PermissionsOf(a).Count == 0) return LoginResult(4, "无管理权限");
            return ApiReply.Ok(new
            {
                LoginStatus = 1,
                Msg = "登录成功",
                TeacherId = a.Id,
                IsPhoneEmpty = string.IsNullOrEmpty(a.Phone) ? 1 : 0,
                PhoneNumber = a.Phone,
                Token = db.IssueToken(a.Id)
            });
        }

        static ApiReply LoginResult(int status, string msg)
        {
            return ApiReply.Ok(new { LoginStatus = status, Msg = msg });
        }

        /// <summary>
        /// password 为 DES 加密的密码；答复 GrowingLoginResultModel，LoginStatus 取 E_GrowingLogin 的值
        /// </summary>
        ApiReply LoginGrowingAdmin(ApiRequest r)
        {
            var a = db.Accounts.FirstOrDefault(x => x.LoginName == r["userName"]);
            if (a == null) return ApiReply.Ok(new { LoginStatus = 2 });
            if (r["password"] != DESEncryptHelper.Encrypt(a.Password)) return ApiReply.Ok(new { LoginStatus = 0 });
            return ApiReply.Ok(new { LoginStatus = 1, TrueName = a.TeacherName, UserId = a.Id, UserName = a.LoginName });
        }

        /// <summary>
        /// 令牌过期后用旧令牌换新令牌
        /// </summary>
        ApiReply GetNewToken(ApiRequest r)
        {
            Token t;
            string old = r["oldToken"] ?? string.Empty;
            if (!db.Tokens.TryGetValue(old, out t) || t.UserId != r["userId"]) return ApiReply.Fail(Status.ParamError, "令牌无效");
            db.Tokens.Remove(old);
            return ApiReply.Ok(db.IssueToken(t.UserId));
        }
        #endregion

        #region 手机验证码
        static bool IsPhone(string phone)
        {
            return phone != null && Regex.IsMatch(phone, @"^1\d{10}$");
        }

        /// <summary>
        /// 验证码写到控制台（代替短信）；答复 PhoneCodeModel，SendStatus 取 E_PhoneCode_Send 的值
        /// </summary>
        ApiReply SendPhoneCode(ApiRequest r)
        {
            string phone = r["phone"];
            if (!IsPhone(phone)) return ApiReply.Ok(new { CodeId = (string)null, SendStatus = 3 });
            var code = new PhoneCode { Id = Store.NewId(), Phone = phone, Code = db.NewCode() };
            db.PhoneCodes.Add(code);
            Console.WriteLine("短信验证码 {0}: {1}", phone, code.Code);
            return ApiReply.Ok(new { CodeId = code.Id, SendStatus = 1 });
        }

        ApiReply SendVoicePhoneCode(ApiRequest r)
        {
            var code = db.PhoneCodes.FirstOrDefault(c => c.Id == r["codeId"]);
            if (code == null) return ApiReply.Ok(new { CodeId = r["codeId"], SendStatus = 0 });
            Console.WriteLine("语音验证码 {0}: {1}", code.Phone, code.Code);
            return ApiReply.Ok(new { CodeId = code.Id, SendStatus = 1 });
        }

        PhoneCode FindCode(string codeId, string code)
        {
            return db.PhoneCodes.FirstOrDefault(c => c.Id == codeId && c.Code == code);
        }

        ApiReply ValidCode(ApiRequest r)
        {
            return ApiReply.Ok(FindCode(r["codeId"], r["code"]) != null);
        }

        /// <summary>
        /// 按手机号码找账号，答复账号 Id（没有时为 null）
        /// </summary>
        ApiReply GetPhoneUser(ApiRequest r)
        {
            var a = db.Accounts.FirstOrDefault(x => x.Phone == r["phone"]);
            return ApiReply.Ok(a == null ? null : a.Id);
        }

        /// <summary>
        /// 用发到账号手机的验证码直接设新密码
        /// </summary>
        ApiReply UpdatePasswordDirectly(ApiRequest r)
        {
            var m = r.Json();
            var a = db.FindAccount((string)m["UserId"]);
            var code = FindCode((string)m["CodeId"], (string)m["Code"]);
            string password = (string)m["Password"];
            if (a == null || code == null || code.Phone != a.Phone || string.IsNullOrEmpty(password)) return ApiReply.Ok(false);
            a.Password = password;
            db.PhoneCodes.Remove(code);
            return ApiReply.Ok(true);
        }

        /// <summary>
        /// 答复 E_BindPhone 的值
        /// </summary>
        ApiReply BindPhone(ApiRequest r)
        {
            var m = r.Json();
            string phone = (string)m["Phone"];
            if (!IsPhone(phone)) return ApiReply.Ok(3);
            var code = FindCode((string)m["CodeId"], (string)m["CodeNo"]);
            if (code == null || code.Phone != phone) return ApiReply.Ok(4);
            var a = db.FindAccount((string)m["UserId"]);
            if (a == null || db.Accounts.Any(x => x != a && x.Phone == phone)) return ApiReply.Ok(2);
            a.Phone = phone;
            db.PhoneCodes.Remove(code);
            return ApiReply.Ok(1);
        }
        #endregion

        #region 账号与个人信息
        /// <summary>
        /// AccountModel：学校、当前学年学期、角色的权限目录、设置文件所给页面的完整地址
        /// </summary>
        ApiReply GetTeacherAccountInfo(ApiRequest r)
        {
            var a = db.FindAccount(r["teacherId"]);
            if (a == null) return ApiReply.Fail(Status.ParamError, "用户不存在");
            var s = db.School;
            var role = db.Roles.FirstOrDefault(x => x.Id == a.RoleId);
            var department = db.Departments.FirstOrDefault(x => x.Id == a.DepartmentId);
            var pages = db.Settings.Pages;
            return ApiReply.Ok(new
            {
                TeacherId = a.Id,
                TeacherName = a.TeacherName,
                HeadPhoto = db.Url(a.HeadPhoto),
                DepartmentId = a.DepartmentId,
                DepartmentName = department == null ? null : department.DepartmentName,
                RoleId = a.RoleId,
                RoleName = role == null ? null : role.RoleName,
                SchoolId = s.Id,
                SchoolName = s.Name,
                SchoolLogo = db.Url(s.Logo),
                CurrentYearId = s.CurrentYearId,
                CurrentYearName = s.CurrentYearName,
                CurrentYearStartDate = s.CurrentYearStartDate,
                CurrentYearEndDate = s.CurrentYearEndDate,
                IsSuperAdmin = a.IsSuperAdmin,
                PermissionList = db.PermissionsOf(a),
                TeachRoleType = a.TeachRoleType,
                ManageGradeLevels = a.ManageGradeLevels,
                CurrentSemesterId = s.CurrentSemesterId,
                CurrentSemesterName = s.CurrentSemesterName,
                CurrentSemesterStartDate = s.CurrentSemesterStartDate,
                CurrentSemesterEndDate = s.CurrentSemesterEndDate,
                UseTenBitCardNo = s.UseTenBitCardNo,
                UseIdentityCard = s.UseIdentityCard,
                ClassDynamicUrl = db.Url(pages.ClassDynamicUrl),
                SchoolNewUrl = db.Url(pages.SchoolNewUrl),
                QuestionnaireUrl = db.Url(pages.QuestionnaireUrl),
                QuabetorEditorUrl = db.Url(pages.QuabetorEditorUrl)
            });
        }

        /// <summary>
        /// OldPassword 为 MD5(原密码)；答复 E_UpdatePassword 的值
        /// </summary>
        ApiReply UpdatePassword(ApiRequest r)
        {
            var m = r.Json();
            var a = db.FindAccount((string)m["UserId"]);
            string password = (string)m["Password"];
            if (a == null || string.IsNullOrEmpty(password)) return ApiReply.Ok(2);
            if (!string.Equals(MD5EncryptHelper.Encry(a.Password), (string)m["OldPassword"], StringComparison.OrdinalIgnoreCase)) return ApiReply.Ok(0);
            a.Password = password;
            return ApiReply.Ok(1);
        }

        /// <summary>
        /// PersonalModel
        /// </summary>
        ApiReply GetPersonalInfo(ApiRequest r)
        {
            var a = db.FindAccount(r["teacherId"]);
            if (a == null) return ApiReply.Fail(Status.ParamError, "用户不存在");
            var role = db.Roles.FirstOrDefault(x => x.Id == a.RoleId);
            var department = db.Departments.FirstOrDefault(x => x.Id == a.DepartmentId);
            return ApiReply.Ok(new
            {
                TeacherId = a.Id,
                TeacherName = a.TeacherName,
                Sex = a.Sex,
                HeadPhoto = db.Url(a.HeadPhoto),
                Phone = a.Phone,
                DepartmentId = a.DepartmentId,
                DepartmentName = department == null ? null : department.DepartmentName,
                RoleName = role == null ? null : role.RoleName
            });
        }

        ApiReply UpdatePersonalInfo(ApiRequest r)
        {
            var m = r.Json();
            var a = db.FindAccount((string)m["Id"]);
            if (a == null) return ApiReply.Ok(false);
            a.TeacherName = (string)m["TeacherName"];
            a.Sex = (string)m["Sex"];
            a.DepartmentId = (string)m["DepartmentId"];
            return ApiReply.Ok(true);
        }

        ApiReply UpdatePersonalPhoto(ApiRequest r)
        {
            var m = r.Json();
            var a = db.FindAccount((string)m["UserId"]);
            if (a == null) return ApiReply.Ok(false);
            a.HeadPhoto = (string)m["PhotoPath"];
            return ApiReply.Ok(true);
        }
        #endregion
    }
}
