/*
 * Describes a module and its IsAllow flag as a tree. Each node has an id, a title, a number and a
 * SubModuleList of child ModuleModel nodes, and points to its parent through the ParentModuleId
 * string rather than by reference. SubModuleList is null unless assigned, so a walk down the tree
 * must check each level.
 */
using System.Collections.Generic;

namespace Quabetor.HttpRequest.Models.Role
{
    public class ModuleModel
    {
        /// <summary>
        /// 模块ID
        /// </summary>
        public string ModuleId
        {
            get;
            set;
        }


        /// <summary>
        /// 模块标题
        /// </summary>
        public string ModuleTitle
        {
            get;
            set;
        }


        /// <summary>
        /// 模块集合
        /// </summary>
        public List<ModuleModel> SubModuleList
        {
            get;
            set;
        }


        /// <summary>
        /// 父级模块ID
        /// </summary>
        public string ParentModuleId
        {
            get;
            set;
        }


        /// <summary>
        /// 模块编号
        /// </summary>
        public int ModuleNum
        {
            get;
            set;
        }



        /// <summary>
        /// 允许访问
        /// </summary>
        public bool IsAllow
        {
            get;
            set;
        }
    }
}
