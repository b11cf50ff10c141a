/*
 * Code-behind for the news comment list: the view model comes from the DataContext that the XAML
 * sets, and the two-argument constructor copies an object id and an adder id into it.
 */
using Quabetor.Modules.SchoolDynamic.ViewModels.SchoolNews;
using System.Windows;
using System.Windows.Controls;

namespace Quabetor.Modules.SchoolDynamic.Views.SchoolNews
{
    /// <summary>
    /// UCNewsCommentList.xaml 的交互逻辑
    /// </summary>
    public partial class UCNewsCommentList : UserControl
    {
        private UCNewsCommentListViewModel vm = default(UCNewsCommentListViewModel);

        public UCNewsCommentList()
        {
            this.InitializeComponent();
            // Read right after InitializeComponent, so the XAML must assign a
            // UCNewsCommentListViewModel as DataContext; a null DataContext leaves vm null, and
            // another type makes the cast throw.
            vm = (UCNewsCommentListViewModel)this.DataContext;
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so vm is already set when the ids are
        /// assigned.
        /// </summary>
        public UCNewsCommentList(string objectId,string adderId):this()
        {
            //给评论列表传值
            vm.ObjectId = objectId;
            vm.AdderId = adderId;
        }

    }
}
