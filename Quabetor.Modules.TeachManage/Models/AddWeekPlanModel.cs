using IxroVo.ShareLibrary.Models.TeachManage;
using System;


namespace Quabetor.Modules.TeachManage.Models
{
    /// <summary>
    /// 添加周计划模型
    /// </summary>
    public class AddWeekPlanModel
    {
        /// <summary>
        /// 周计划Id
        /// </summary>
        public string WeekActivityPlanId { get; set; }

        /// <summary>
        /// 活动类型Id
        /// </summary>
        public string ActivityTypeId { get; set; }

        /// <summary>
        /// 周活动日期
        /// </summary>
        public DateTime ActivityDate { get; set; }

        /// <summary>
        /// 周活动Id
        /// </summary>
        public string WeekId { get; set; }

        /// <summary>
        /// 是否全周进行
        /// </summary>
        public bool IsWholeWeek { get; set; }

        /// <summary>
        /// 是否家庭作业
        /// </summary>
        public bool IsHomeTask { get; set; }

        /// <summary>
        /// 年级Id
        /// </summary>
        public string GradeId { get; set; }
    }
}
