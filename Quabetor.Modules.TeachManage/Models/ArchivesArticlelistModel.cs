using GalaSoft.MvvmLight;

namespace Quabetor.Modules.TeachManage.Models
{
    /// <summary>
    /// 存档文章列表模型
    /// </summary>
    public class ArchivesArticlelistModel : ObservableObject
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
        /// CurrentStatus, Score and VisibleRange raise change events so review, scoring and
        /// visibility changes redraw the row in place.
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

        private double score;

        /// <summary>
        /// Score is a double here, while the full article model keeps its scores in ScoreList.
        /// </summary>
        public double Score
        {
            get { return score; }
            set
            {
                score = value;
                RaisePropertyChanged("Score");
            }
        }

        /// <summary>
        /// 默认版本Id
        /// </summary>
        public string PlanVersionId { get; set; }

        /// <summary>
        /// 活动名称
        /// </summary>
        public string ActivityName { get; set; }

        /// <summary>
        /// 存档类型
        /// </summary>
        public string TypeName { get; set; }

        /// <summary>
        /// The field name differs from the property; the notification uses the property name
        /// "VisibleRange", which bindings depend on.
        /// </summary>
        private int visibleRangle;

        /// <summary>
        /// 可见范围
        /// </summary>
        public int VisibleRange
        {
            get { return visibleRangle; }
            set
            {
                visibleRangle = value;
                RaisePropertyChanged("VisibleRange");
            }
        }

        /// <summary>
        /// 添加人
        /// </summary>
        public string AdderName { get; set; }

        /// <summary>
        /// 添加日期
        /// </summary>
        public string AddDate { get; set; }

        /// <summary>
        /// 版本Id
        /// </summary>
        public string HistoryId { get; set; }

        /// <summary>
        /// 驳回原因
        /// </summary>
        public string VerifyReason { get; set; }

        /// <summary>
        /// 通过的正面照
        /// </summary>
        public string VerifyImage { get; set; }
    }
}
