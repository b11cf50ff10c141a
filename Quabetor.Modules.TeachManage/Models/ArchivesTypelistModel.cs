/*
 * Observable list item for an archive type. TypeName, VisibleRange, IsNeedVerity, CoverImg and
 * IsValid raise change notifications on each set, so edits to an existing item show in bound
 * views. Id, IsNeedScore, ArticleCount and Des are plain properties, so views are not told when
 * they change.
 */
using GalaSoft.MvvmLight;

namespace Quabetor.Modules.TeachManage.Models
{
    /// <summary>
    /// 存档类型模型
    /// </summary>
    public class ArchivesTypelistModel : ObservableObject
    {
        /// <summary>
        /// 类型Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Starts as an empty string rather than null, so a new item shows a blank name; a later
        /// null assignment is still stored as given.
        /// </summary>
        private string typeName=string.Empty;

        /// <summary>
        /// 类型名称
        /// </summary>
        public string TypeName
        {
            get { return typeName; }
            set
            {
                typeName = value;
                RaisePropertyChanged("TypeName");
            }
        }

        /// <summary>
        /// The summary lists 1 and 2; any other int is stored unchanged, since the setter does no
        /// check.
        /// </summary>
        private int visibleRange;

        /// <summary>
        /// 可见范围
        /// 1 主班可见 2 全园可见
        /// </summary>
        public int VisibleRange
        {
            get { return visibleRange; }
            set
            {
                visibleRange = value;
                RaisePropertyChanged("VisibleRange");
            }
        }

        private bool isNeedVerity;

        /// <summary>
        /// 是否需要审核
        /// </summary>
        public bool IsNeedVerity
        {
            get { return isNeedVerity; }
            set
            {
                isNeedVerity = value;
                RaisePropertyChanged("IsNeedVerity");
            }
        }

        /// <summary>
        /// 是否需要评分
        /// </summary>
        public bool IsNeedScore { get; set; }

        /// <summary>
        /// 存档数量
        /// </summary>
        public int ArticleCount { get; set; }

        private string coverImg;

        /// <summary>
        /// 类型图
        /// </summary>
        public string CoverImg
        {
            get { return coverImg; }
            set
            {
                coverImg = value;
                RaisePropertyChanged("CoverImg");
            }
        }

        private bool isValid;

        /// <summary>
        /// 是否有效
        /// </summary>
        public bool IsValid
        {
            get { return isValid; }
            set
            {
                isValid = value;
                RaisePropertyChanged("IsValid");
            }
        }


        /// <summary>
        /// 简介
        /// </summary>
        public string Des { get; set; }
    }
}
