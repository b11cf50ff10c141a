/*
 * Pairs one role id with a list of module ids for that role.
 */
using System.Collections.Generic;

namespace Quabetor.HttpRequest.Models.Role
{
    public class AddRoleModuleModel
    {
        public string RoleId
        {
            get;
            set;
        }


        public List<string> ModuleIdList
        {
            get;
            set;
        }
    }
}
