using IxroVo.ShareLibrary.Models.TeachManage;
using GalaSoft.MvvmLight;
using Quabetor.HttpRequest.Models;
using System;
using System.Collections.Generic;

namespace Quabetor.Modules.TeachManage.Models
{
    /// <summary>
    /// 活动信息模型
    /// </summary>
    public class ActivityInfoModel:ViewModelBase
    {
        /// <summary>
        /// Backing field for CommentNum; it is the only property here that raises change
        /// notification, so only the comment count refreshes bound views on its own.
        /// </summary>
        private int comentNum;

        /// <summary>
        /// 活动Id
        /// </summary>
        public string ActivityPlanId { get; set; }

        /// <summary>
        /// 活动名称
        /// </summary>
        public string ActivityPlanName { get; set; }

        /// <summary>
        /// 内容
        /// </summary>
        public string PlanContent { get; set; }

        /// <summary>
        /// 活动类型ID
        /// </summary>
        public string ActivityPlanTypeId { get; set; }

        /// <summary>
        /// 活动类型
        /// </summary>
        public string ActivityPlanTypeName { get; set; }

        /// <summary>
        /// 添加人Id
        /// </summary>
        public string AuthorId { get; set; }

        /// <summary>
        /// 添加人
        /// </summary>
        public string AuthorName { get; set; }

        /// <summary>
        /// 添加日期
        /// </summary>
        public DateTime AddDate { get; set; }

        /// <summary>
        /// 最后修改人Id
        /// </summary>
        public string LastModifierId { get; set; }

        /// <summary>
        /// 最后修改人
        /// </summary>
        public string LastModifierName { get; set; }

        /// <summary>
        /// 最后修改日期
        /// </summary>
        public DateTime LastModifyTime { get; set; }

        /// <summary>
        /// 简介
        /// </summary>
        public string Intro { get; set; }

        /// <summary>
        /// 得分数
        /// </summary>
        public int ScoreNum { get; set; }

        /// <summary>
        /// 状态
        /// 1 草稿 2 存档
        /// </summary>
        public int CurrentStatus { get; set; }

        /// <summary>
        /// 是否主干
        /// </summary>
        public int IsTrunk { get; set; }

        /// <summary>
        /// 是否发布
        /// 0 默认 1 发布
        /// </summary>
        public int IsPublish { get; set; }

        /// <summary>
        /// 目标列表
        /// </summary>
        public List<GoalModel> GoalList { get; set; }

        /// <summary>
        /// 资源列表
        /// </summary>
        public List<ResourceFileModel> ResourceList { get; set; }

        /// <summary>
        /// 默认版本Id
        /// </summary>
        public string PlanVersionId { get; set; }

        /// <summary>
        /// 所有版本历史Id
        /// </summary>
        public string HistoryId { get; set; }

        /// <summary>
        /// 活动领域名称
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// 年级名称
        /// </summary>
        public string GradeName { get; set; }

        /// <summary>
        /// 评论数量
        /// </summary>
        public int CommentNum
        {
            // Kept observable so the count can be updated in place when comments change without
            // reloading the whole activity.
            get { return comentNum; }
            set
            {
                comentNum = value;
                this.RaisePropertyChanged("CommentNum");
            }
        }
    }
}
