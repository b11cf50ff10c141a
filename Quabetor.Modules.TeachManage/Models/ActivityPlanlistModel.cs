namespace Quabetor.Modules.TeachManage.Models
{
    /// <summary>
    /// Row of an activity plan list; CurrentStatus here means review state (1 under review, 2
    /// rejected, 3 published), unlike the draft/archive meaning in ActivityInfoModel.
    /// </summary>
    public class ActivityPlanlistModel
    {
        /// <summary>
        /// 活动Id
        /// </summary>
        public string ActivityPlanId { get; set; }

        /// <summary>
        /// 活动名称
        /// </summary>
        public string ActivityPlanName { get; set; }

        /// <summary>
        /// 年级
        /// </summary>
        public string GradeName{get;set;}

        /// <summary>
        /// 年级层级
        /// </summary>
        public int GradeLevel { get; set; }

        /// <summary>
        /// 活动类型
        /// </summary>
        public string ActivityPlanTypeName { get; set; }

        /// <summary>
        /// 活动类型Id
        /// </summary>
        public string ActivityPlanTypeId { get; set; }
        
        /// <summary>
        /// 活动领域
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// 版本Id
        /// </summary>
        public string PlanVersionId { get; set; }

        /// <summary>
        /// 最后修改人
        /// </summary>
        public string LastModifyName { get; set; }

        /// <summary>
        /// 最后修改时间
        /// </summary>
        public string LastModifyTime { get; set; }

        /// <summary>
        /// 其他版本数量
        /// </summary>
        public int OtherVersionCount { get; set; }

        /// <summary>
        /// 被引用数
        /// </summary>
        public int UseCount { get; set; }

        /// <summary>
        /// 记录数
        /// </summary>
        public int RecordCount { get; set; }

        /// <summary>
        /// 存档数
        /// </summary>
        public int ArchivesCount { get; set; }

        /// <summary>
        /// 状态
        /// 1 审核中 2 驳回 3 发布
        /// </summary>
        public int CurrentStatus { get; set; }

        /// <summary>
        /// 默认版本添加人
        /// </summary>
        public string PlanVersionAdderId { get; set; }
    }

}
