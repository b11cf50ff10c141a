/*
 * Describes a module in a locally held tree, with a file name, a title, a BitmapImage icon and an
 * order number, and carries view state for expanding and checking nodes. Children live in
 * SubModuleList, and each child can point back through ParentModule. Nothing here keeps the two
 * directions in step, so code that builds the tree must set both. IsExpander, SubModuleList and
 * IsChecked raise property changes through the MvvmLight base class on every assignment.
 */
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight;

namespace Quabetor.HttpRequest.Models.HomePage
{
    /// <summary>
    /// 本地模块模型
    /// </summary>
    public class LocalModuleModel : ViewModelBase
    {
        public string ModuleId
        {
            get;
            set;
        }


        /// <summary>
        /// 模块文件名
        /// </summary>
        public string ModuleName
        {
            get;
            set;
        }


        /// <summary>
        /// 模块标题
        /// </summary>
        public string ModuleTitle
        {
            get;
            set;
        }



        /// <summary>
        /// 模块图标
        /// </summary>
        public BitmapImage ModuleIcon
        {
            get;
            set;
        }


        /// <summary>
        /// 模块编号
        /// </summary>
        public int ModuleNum
        {
            get;
            set;
        }


        /// <summary>
        /// 是否展开
        /// </summary>
        private bool isExpander;
        public bool IsExpander
        {
            get
            {
                return isExpander;
            }
            set
            {
                isExpander = value;
                RaisePropertyChanged("IsExpander");
            }
        }



        /// <summary>
        /// 子模块集合
        /// </summary>
        private List<LocalModuleModel> subModuleList;
        /// <summary>
        /// A notification fires only when the list itself is replaced. Adding or removing items in
        /// the existing List does not notify a bound view.
        /// </summary>
        public List<LocalModuleModel> SubModuleList
        {
            get
            {
                return subModuleList;
            }
            set
            {
                subModuleList = value;
                RaisePropertyChanged("SubModuleList");
            }
        }



        /// <summary>
        /// 父级模块
        /// </summary>
        public LocalModuleModel ParentModule
        {
            get;
            set;
        }


        /// <summary>
        /// 选择
        /// </summary>
        private bool? isChecked;
        /// <summary>
        /// bool? allows a third state, null, next to true and false.
        /// </summary>
        public bool? IsChecked
        {
            get
            {
                return isChecked;
            }
            set
            {
                isChecked = value;
                RaisePropertyChanged("IsChecked");
            }
        }
    }
}
