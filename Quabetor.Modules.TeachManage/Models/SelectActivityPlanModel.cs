namespace Quabetor.Modules.TeachManage.Models
{
    /// <summary>
    /// Row used when choosing an existing plan; AddDate is held as a string exactly as received,
    /// not parsed into a date.
    /// </summary>
    public class SelectActivityPlanModel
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
        public string GradeName { get; set; }

        /// <summary>
        /// 活动类型
        /// </summary>
        public string ActivityPlanTypeName { get; set; }

        /// <summary>
        /// 当前学期的领域名称
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// 添加人
        /// </summary>
        public string AuthorName { get; set; }

        /// <summary>
        /// 添加时间
        /// </summary>
        public string AddDate { get; set; }

        /// <summary>
        /// 版本Id
        /// </summary>
        public string PlanVersionId { get; set; }
    }
}
