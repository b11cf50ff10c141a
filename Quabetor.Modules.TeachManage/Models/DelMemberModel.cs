namespace Quabetor.Modules.TeachManage.Models
{
    /// <summary>
    /// Removes one teacher from one group, identified by group type, grade level and school
    /// together.
    /// </summary>
    public class DelMemberModel
    {
        /// <summary>
        /// 老师Id
        /// </summary>
        public string TeacherId { get; set; }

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
