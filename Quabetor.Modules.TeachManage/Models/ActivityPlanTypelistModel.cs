/*
 * Holds activity-plan type data. ActivityPlanTypelistModel is an observable list item whose
 * TypeName, Intro and IsValid setters raise change notifications, so bound views refresh when an
 * existing item is edited in place; TypeId and the two counts are plain properties that do not
 * notify. AddPlanTypeModel and DisablePlanTypeModel are flat property bags carrying the fields for
 * adding or disabling a type.
 */
using GalaSoft.MvvmLight;

namespace Quabetor.Modules.TeachManage.Models
{
    /// <summary>
    /// 类型模型
    /// </summary>
    public class ActivityPlanTypelistModel : ObservableObject
    {
        /// <summary>
        /// 类型ID
        /// </summary>
        public string TypeId { get; set; }

        /// <summary>
        /// Backing field for TypeName; the setter raises the notification on every assignment, even
        /// when the value is unchanged.
        /// </summary>
        private string typeName;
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
        /// 我的活动数量
        /// </summary>
        public int ActivityPlanCount { get; set; }

        /// <summary>
        /// 全园活动数量
        /// </summary>
        public int SchoolPlanCount { get; set; }

        private string intro;
        /// <summary>
        /// 简介
        /// </summary>
        public string Intro
        {
            get { return intro; }
            set
            {
                intro = value;
                RaisePropertyChanged("Intro");
            }
        }

        /// <summary>
        /// IsValid notifies, so a bound view updates when the flag is flipped on an item already in
        /// a list.
        /// </summary>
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
    }

    /// <summary>
    /// 添加类型提交数据模型
    /// </summary>
    public class AddPlanTypeModel
    {
        public string TypeId { get; set; }
        public string TypeName { get; set; }
        public string Intro { get; set; }
        public string SchoolId { get; set; }
    }

    /// <summary>
    /// 禁用类型提交数据模型
    /// </summary>
    public class DisablePlanTypeModel
    {
        public string TypeId { get; set; }
        public string InvalidBy { get; set; }
    }
}
