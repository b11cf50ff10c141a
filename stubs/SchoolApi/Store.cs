// 学校 Web API 与文件服务器的替身（stand-in）：设置文件与内存中的数据。
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace SchoolApi
{
    /// <summary>
    /// settings.json：地址、端口、令牌有效期、学校、首个账号（超级管理员）、软件信息、音乐类型、页面地址、权限目录
    /// </summary>
    public class Settings
    {
        public string Address { get; set; }
        public int Port { get; set; }
        public int TokenSeconds { get; set; }
        public School School { get; set; }
        public Account Account { get; set; }
        public string Role { get; set; }
        public string Department { get; set; }
        public SoftSettings Soft { get; set; }
        public List<string> MusicTypes { get; set; }
        public PageSettings Pages { get; set; }
        public List<PermissionEntry> Permissions { get; set; }

        public static Settings Load(string path)
        {
            return JsonConvert.DeserializeObject<Settings>(File.ReadAllText(path, Encoding.UTF8));
        }
    }

    /// <summary>
    /// 最新版本号与其安装包（本地文件路径，由本服务以 /soft/文件名 提供下载）
    /// </summary>
    public class SoftSettings
    {
        public int VersionNum { get; set; }
        public string Installer { get; set; }
    }

    /// <summary>
    /// 账号信息里班级动态、园内资讯、调查问卷、编辑器页面的地址；相对路径指本服务下的页面（本服务不提供页面内容）
    /// </summary>
    public class PageSettings
    {
        public string ClassDynamicUrl { get; set; }
        public string SchoolNewUrl { get; set; }
        public string QuestionnaireUrl { get; set; }
        public string QuabetorEditorUrl { get; set; }
    }

    public class PermissionEntry
    {
        public string Name { get; set; }
        public int Num { get; set; }
        public List<PermissionEntry> Children { get; set; }
    }

    public class School
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Logo { get; set; }
        public string CurrentYearId { get; set; }
        public string CurrentYearName { get; set; }
        public DateTime CurrentYearStartDate { get; set; }
        public DateTime CurrentYearEndDate { get; set; }
        public string CurrentSemesterId { get; set; }
        public string CurrentSemesterName { get; set; }
        public DateTime CurrentSemesterStartDate { get; set; }
        public DateTime CurrentSemesterEndDate { get; set; }
        public bool UseTenBitCardNo { get; set; }
        public bool UseIdentityCard { get; set; }
    }

    /// <summary>
    /// 账号即教师
    /// </summary>
    public class Account
    {
        public string Id { get; set; }
        public string LoginName { get; set; }
        public string Password { get; set; }
        public string TeacherName { get; set; }
        public string Phone { get; set; }
        public string Sex { get; set; }
        public string HeadPhoto { get; set; }
        public int IsSuperAdmin { get; set; }
        public string RoleId { get; set; }
        public string DepartmentId { get; set; }
        public int TeachRoleType { get; set; }
        public string ManageGradeLevels { get; set; }
    }

    public class Role
    {
        public string Id { get; set; }
        public string RoleName { get; set; }
        public List<string> PermissionIds { get; set; }
    }

    public class Department
    {
        public string Id { get; set; }
        public string DepartmentName { get; set; }
    }

    /// <summary>
    /// 与 PermissionModel 同名的字段
    /// </summary>
    public class Permission
    {
        public string Id { get; set; }
        public int PermissionNum { get; set; }
        public string ParentId { get; set; }
        public string PermissionName { get; set; }
        public string PermissionTitle { get; set; }
    }

    public class Token
    {
        public string UserId;
        public DateTime Expires;
    }

    public class PhoneCode
    {
        public string Id;
        public string Phone;
        public string Code;
    }

    /// <summary>
    /// 内存中的全部数据；请求在 lock(Store) 内处理
    /// </summary>
    public class Store
    {
        public Settings Settings;
        public string BaseUrl;
        public School School;
        public List<Account> Accounts = new List<Account>();
        public List<Role> Roles = new List<Role>();
        public List<Department> Departments = new List<Department>();
        public List<Permission> Permissions = new List<Permission>();
        public Dictionary<string, Token> Tokens = new Dictionary<string, Token>();
        public List<PhoneCode> PhoneCodes = new List<PhoneCode>();
        public Dictionary<string, MemoryStream> Files = new Dictionary<string, MemoryStream>(StringComparer.OrdinalIgnoreCase);
        readonly Random random = new Random();

        public Store(Settings settings)
        {
            Settings = settings;
            School = settings.School;
            AddPermissions(settings.Permissions, null);
            var role = new Role { Id = NewId(), RoleName = settings.Role, PermissionIds = Permissions.Select(p => p.Id).ToList() };
            Roles.Add(role);
            var department = new Department { Id = NewId(), DepartmentName = settings.Department };
            Departments.Add(department);
            var account = settings.Account;
            account.Id = NewId();
            account.RoleId = role.Id;
            account.DepartmentId = department.Id;
            Accounts.Add(account);
        }

        void AddPermissions(List<PermissionEntry> entries, string parentId)
        {
            foreach (var e in entries ?? new List<PermissionEntry>())
            {
                var p = new Permission { Id = NewId(), PermissionNum = e.Num, ParentId = parentId, PermissionName = e.Name, PermissionTitle = e.Name };
                Permissions.Add(p);
                AddPermissions(e.Children, p.Id);
            }
        }

        public static string NewId()
        {
            return Guid.NewGuid().ToString("N");
        }

        public Account FindAccount(string id)
        {
            return Accounts.FirstOrDefault(a => a.Id == id);
        }

        /// <summary>
        /// 账号角色的权限（超级管理员为全部），子项被授予时其上级也列出
        /// </summary>
        public List<Permission> PermissionsOf(Account account)
        {
            if (account.IsSuperAdmin != 0) return Permissions;
            var role = Roles.FirstOrDefault(r => r.Id == account.RoleId);
            var ids = role == null || role.PermissionIds == null ? new List<string>() : role.PermissionIds;
            return Permissions.Where(p => ids.Contains(p.Id) || Permissions.Any(c => c.ParentId == p.Id && ids.Contains(c.Id))).ToList();
        }

        public string IssueToken(string userId)
        {
            string token = NewId();
            Tokens[token] = new Token { UserId = userId, Expires = DateTime.UtcNow.AddSeconds(Settings.TokenSeconds) };
            return token;
        }

        public string NewCode()
        {
            return random.Next(100000, 1000000).ToString();
        }

        /// <summary>
        /// 服务器上的文件路径统一以 / 开头
        /// </summary>
        public static string FilePath(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            path = path.Replace('\\', '/');
            return path.StartsWith("/") ? path : "/" + path;
        }

        /// <summary>
        /// 把服务器上的相对路径变成完整地址
        /// </summary>
        public string Url(string path)
        {
            if (string.IsNullOrEmpty(path) || path.StartsWith("http")) return path;
            return BaseUrl + FilePath(path);
        }
    }
}
