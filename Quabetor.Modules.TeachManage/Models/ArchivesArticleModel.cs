using GalaSoft.MvvmLight;
using Quabetor.HttpRequest.Models;
using System.Collections.Generic;

namespace Quabetor.Modules.TeachManage.Models
{
    /// <summary>
    /// 存档文章模型
    /// </summary>
    public class ArchivesArticleModel:ObservableObject
    {
        /// <summary>
        /// 文章Id
        /// </summary>
        public string ArticleId { get; set; }

        /// <summary>
        /// 文章标题
        /// </summary>
        public string ArticleTitle { get; set; }

        /// <summary>
        /// 文章内容
        /// </summary>
        public string ArticleContent { get; set; }

        /// <summary>
        /// Only CurrentStatus notifies; the other fields are loaded once and do not refresh
        /// bindings.
        /// </summary>
        private int currentStatus;

        /// <summary>
        /// 当前状态
        /// 1 已保存 2 已提交 3 已驳回 4 已通过
        /// </summary>
        public int CurrentStatus
        {
            get { return currentStatus; }
            set
            {
                currentStatus = value;
                RaisePropertyChanged("CurrentStatus");
            }
        }

        /// <summary>
        /// 存档类型
        /// </summary>
        public string TypeName { get; set; }

        /// <summary>
        /// 添加人
        /// </summary>
        public string AdderName { get; set; }

        /// <summary>
        /// 班级
        /// </summary>
        public string ClassName { get; set; }

        /// <summary>
        /// 添加日期
        /// </summary>
        public string AddDate { get; set; }

        /// <summary>
        /// 版本Id
        /// </summary>
        public string HistoryId { get; set; }

        /// <summary>
        /// 得分
        /// </summary>
        public List<ArticleScoreModel> ScoreList { get; set; }

        /// <summary>
        /// 资源列表
        /// </summary>
        public List<ResourceFileModel> ResourceList { get; set; }

        /// <summary>
        /// 添加人
        /// </summary>
        public string AdderId { get; set; }

        /// <summary>
        /// 是否审核
        /// </summary>
        public bool IsNeedVerify { get; set; }

        /// <summary>
        /// 是否打分
        /// </summary>
        public bool IsNeedScore { get; set; }
    }

    /// <summary>
    /// 设置存档可见范围模型
    /// </summary>
    public class UpdateArticleVisibleModel
    {
        /// <summary>
        /// 文章Id
        /// </summary>
        public string ArticleId { get; set; }

        /// <summary>
        /// 可见范围
        /// </summary>
        public int VisibleRange { get; set; }
    }

    /// <summary>
    /// 审核模型
    /// </summary>
    public class UpdateArticleStatusModel
    {
        /// <summary>
        /// 版本Id
        /// </summary>
        public string HistoryId { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        /// 审核人
        /// </summary>
        public string VerifyBy { get; set; }

        /// <summary>
        /// 通过后照片
        /// </summary>
        public string VerifyImage { get; set; }

        /// <summary>
        /// 驳回原因
        /// </summary>
        public string VerifyReason { get; set; }
    }
}
