namespace Quabetor.Modules.TeachManage.Models
{
    /// <summary>
    /// 新增/修改存档类型模型
    /// </summary>
    public class AddArchivesTypeModel
    {
        /// <summary>
        /// Shared by add and edit; whether an empty Id means a new type is decided by the server.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 类型名称
        /// </summary>
        public string TypeName { get; set; }

        /// <summary>
        /// 可见范围
        /// </summary>
        public int VisibleRange { get; set; }

        /// <summary>
        /// 是否需要审核
        /// </summary>
        public bool IsNeedVerity { get; set; }

        /// <summary>
        /// 是否需要评分
        /// </summary>
        public bool IsNeedScore { get; set; }

        /// <summary>
        /// 类型图
        /// </summary>
        public string CoverImg { get; set; }

        /// <summary>
        /// 简介
        /// </summary>
        public string Des { get; set; }

        /// <summary>
        /// 年级层级
        /// </summary>
        public int GradeLevel { get; set; }

        /// <summary>
        /// 幼儿园Id
        /// </summary>
        public string SchoolId { get; set; }

        /// <summary>
        /// 添加人
        /// </summary>
        public string AdderId { get; set; }
    }
}
