/*
 * Carries a role to add within a school: the role id, the school id and the role name, all as
 * strings.
 */
using Quabetor.HttpRequest.Models.Role;

namespace Quabetor.HttpRequest.Models.Role
{
    public class AddRoleModel
    {
        /// <summary>
        /// 角色ID
        /// </summary>
        public string RoleId
        {
            get;
            set;
        }



        /// <summary>
        /// 学校ID
        /// </summary>
        public string SchoolId
        {
            get;
            set;
        }



        /// <summary>
        /// 角色名称
        /// </summary>
        public string RoleName
        {
            get;
            set;
        }
    }
}
