// 学校 Web API 的替身（stand-in）：/api/Role 角色与角色可用的模块（即 Store 中的权限，主窗口的菜单由它生成）。
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace SchoolApi.Routes
{
    public class RoleRoutes : IRoutes
    {
        Store db;

        public void Register(ApiServer api)
        {
            db = api.Store;
            api.Add("/api/Role/AddRole", AddRole);
            api.Add("/api/Role/DelRole", r => ApiReply.Ok(db.Roles.RemoveAll(x => x.Id == JsonConvert.DeserializeObject<string>(r.Body)) > 0));
            api.Add("/api/Role/AddRoleModule", AddRoleModule);
            api.Add("/api/Role/GetSchoolModuleListByRole", GetSchoolModuleListByRole);
        }

        /// <summary>
        /// AddRoleModel；重名的不加，答复 false
        /// </summary>
        ApiReply AddRole(ApiRequest r)
        {
            var m = r.Json();
            string name = (string)m["RoleName"];
            if (string.IsNullOrWhiteSpace(name) || db.Roles.Any(x => x.RoleName == name)) return ApiReply.Ok(false);
            db.Roles.Add(new Role { Id = (string)m["RoleId"], RoleName = name, PermissionIds = new List<string>() });
            return ApiReply.Ok(true);
        }

        /// <summary>
        /// AddRoleModuleModel：角色的模块换成 ModuleIdList
        /// </summary>
        ApiReply AddRoleModule(ApiRequest r)
        {
            var m = r.Json();
            var role = db.Roles.FirstOrDefault(x => x.Id == (string)m["RoleId"]);
            if (role == null) return ApiReply.Ok(false);
            role.PermissionIds = m["ModuleIdList"] == null ? new List<string>() : m["ModuleIdList"].ToObject<List<string>>();
            return ApiReply.Ok(true);
        }

        /// <summary>
        /// 权限目录为 ModuleModel 树（上级及其子模块，按编号排），IsAllow 表示角色有这一项
        /// </summary>
        ApiReply GetSchoolModuleListByRole(ApiRequest r)
        {
            var role = db.Roles.FirstOrDefault(x => x.Id == r["roleId"]);
            var ids = role == null || role.PermissionIds == null ? new List<string>() : role.PermissionIds;
            return ApiReply.Ok(ModulesOf(null, ids));
        }

        List<object> ModulesOf(string parentId, List<string> ids)
        {
            return db.Permissions.Where(p => p.ParentId == parentId).OrderBy(p => p.PermissionNum).Select(p => (object)new
            {
                ModuleId = p.Id,
                ModuleTitle = p.PermissionTitle,
                ParentModuleId = p.ParentId,
                ModuleNum = p.PermissionNum,
                IsAllow = ids.Contains(p.Id),
                SubModuleList = ModulesOf(p.Id, ids)
            }).ToList();
        }
    }
}
