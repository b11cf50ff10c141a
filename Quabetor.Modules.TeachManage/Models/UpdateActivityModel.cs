using System;

namespace Quabetor.Modules.TeachManage.Models
{
    /// <summary>
    /// Edit request for an activity; Id is the activity id, and the names differ from
    /// AddActivityModel (ActivityTypeId, ActivityName), so they must match what the server expects.
    /// </summary>
    public class UpdateActivityModel
    {
        /// <summary>
        /// 活动Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 活动类型
        /// </summary>
        public string ActivityTypeId { get; set; }

        /// <summary>
        /// 活动日期
        /// </summary>
        public DateTime ActivityDate { get; set; }

        /// <summary>
        /// 是否全周进行
        /// </summary>
        public bool IsWholeWeek { get; set; }

        /// <summary>
        /// 活动名称
        /// </summary>
        public string ActivityName { get; set; }

        /// <summary>
        /// 简介
        /// </summary>
        public string Intro { get; set; }

        /// <summary>
        /// 最后修改人
        /// </summary>
        public string LastModifier { get; set; }
    }
}
