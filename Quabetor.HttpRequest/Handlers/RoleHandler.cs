/*
 * Describes the role requests under /api/Role: adding and deleting roles, attaching and detaching
 * modules, and listing the modules of a role. Each constructor sets Route. The two list queries
 * add roleId and platId, and the school variant adds schoolId before them.
 */
using IxroVo;

namespace Quabetor.HttpRequest.Handlers
{
    public class AddRoleHandler : HttpRequestHandler
    {
        public AddRoleHandler()
        {
            Route = "/api/Role/AddRole";
        }
    }
    public class DelRoleHandler : HttpRequestHandler
    {
        public DelRoleHandler()
        {
            Route = "/api/Role/DelRole";
        }
    }
    public class AddRoleModuleHandler : HttpRequestHandler
    {
        public AddRoleModuleHandler()
        {
            Route = "/api/Role/AddRoleModule";
        }
    }
    public class DelRoleModuleHandler : HttpRequestHandler
    {
        public DelRoleModuleHandler()
        {
            Route = "/api/Role/DelRoleModule";
        }
    }
    public class GetModuleListByRoleHandler : HttpRequestHandler
    {
        public GetModuleListByRoleHandler(string roleId, string platId)
        {
            Route = "/api/Role/GetModuleListByRole";
            AddParameter("roleId", roleId);
            AddParameter("platId", platId);
        }
    }
    /// <summary>
    /// Same route family as GetModuleListByRoleHandler, with schoolId added ahead of the same
    /// roleId and platId.
    /// </summary>
    public class GetSchoolModuleListByRoleHandler : HttpRequestHandler
    {
        public GetSchoolModuleListByRoleHandler(string schoolId, string roleId, string platId)
        {
            Route = "/api/Role/GetSchoolModuleListByRole";
            AddParameter("schoolId", schoolId);
            AddParameter("roleId", roleId);
            AddParameter("platId", platId);
        }
    }
}
