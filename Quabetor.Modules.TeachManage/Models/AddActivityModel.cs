using IxroVo.ShareLibrary.Models.TeachManage;
using Quabetor.Modules.TeachManage.Models;
using System.Collections.Generic;

namespace Quabetor.Modules.TeachManage.Models
{
    /// <summary>
    /// 添加活动模型
    /// </summary>
    public class AddActivityModel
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
        /// 简介
        /// </summary>
        public string PlanContent { get; set; }

        /// <summary>
        /// 活动领域
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// 活动类型
        /// </summary>
        public string ActivityPlanTypeId { get; set; }

        /// <summary>
        /// 活动目标列表
        /// </summary>
        public List<GoalModel> GoalList { get; set; }

        /// <summary>
        /// 删除目标列表
        /// </summary>
        public List<GoalModel> RemovedGoalList { get; set; }

        /// <summary>
        /// 添加人Id
        /// </summary>
        public string AuthorId { get; set; }

        /// <summary>
        /// 年级层级
        /// </summary>
        public int GradeLevel { get; set; }

        /// <summary>
        /// 幼儿园Id
        /// </summary>
        public string SchoolId { get; set; }

        /// <summary>
        /// 资料列表
        /// </summary>
        public List<AddResourceFileModel> ResourceList { get; set; }

        /// <summary>
        /// 删除资料列表
        /// </summary>
        public List<AddResourceFileModel> RemoveResourceList { get; set; }

        /// <summary>
        /// 发布
        /// </summary>
        public bool IsPublish { get; set; }

        /// <summary>
        /// 新建周计划
        /// </summary>
        public AddWeekPlanModel WeekPlan { get; set; }

        /// <summary>
        /// 基于历史版本新建版本
        /// </summary>
        public string HistoryId { get; set; }

        /// <summary>
        /// 基于历史版本的默认版本Id
        /// </summary>
        public string PlanVersionId { get; set; }

        /// <summary>
        /// 基于历史版本的序号
        /// </summary>
        public int HistoryOrderNum { get; set; }
    }
}
