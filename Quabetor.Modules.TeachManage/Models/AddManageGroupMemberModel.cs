using System.Collections.Generic;

namespace Quabetor.Modules.TeachManage.Models
{
    /// <summary>
    /// 添加管理组成员模型
    /// </summary>
    public class AddManageGroupMemberModel
    {
        /// <summary>
        /// 老师Id列表
        /// </summary>
        public List<string> TeacherIds { get; set; }

        /// <summary>
        /// 组类型
        /// 1 主班教师 2 副班教师 3 校区组 
        /// </summary>
        public int GroupType { get; set; }

        /// <summary>
        /// 年级层级
        /// </summary>
        public int GradeLevel { get; set; }

        /// <summary>
        /// 幼儿园
        /// </summary>
        public string SchoolId { get; set; }

    }
}
