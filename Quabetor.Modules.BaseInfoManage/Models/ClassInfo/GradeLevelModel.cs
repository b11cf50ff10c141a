/*
 * Holds one grade category for data binding. Level and LevelName are plain auto-properties that
 * raise no change notification, while IsSelected and IsEnabled notify a bound view on every
 * assignment.
 */
using GalaSoft.MvvmLight;

namespace Quabetor.Modules.BaseInfoManage.Models.ClassInfo
{
    /// <summary>
    /// 年级分类
    /// </summary>
    public class GradeLevelModel : ViewModelBase
    {
        /// <summary>
        /// 类型
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// 类型名称
        /// </summary>
        public string LevelName { get; set; }

        /// <summary>
        /// 是否选中
        /// </summary>
        private bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            // Notification fires on every set, even when the value is unchanged, because there is
            // no equality check. The string passed must match the property name exactly or
            // bindings will not refresh.
            set { isSelected = value;RaisePropertyChanged("IsSelected"); }
        }

        /// <summary>
        /// 是否启用
        /// </summary>
        private bool isEnabled;
        public bool IsEnabled
        {
            get { return isEnabled; }
            set { isEnabled = value; RaisePropertyChanged("IsEnabled"); }
        }
    }
}
