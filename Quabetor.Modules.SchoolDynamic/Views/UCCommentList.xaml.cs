/*
 * Comment list control that hands the commented object's id and the adder id to the view model,
 * which the XAML creates, so InitializeComponent must come first.
 */
using Quabetor.Modules.SchoolDynamic.ViewModels;
using System.Windows.Controls;

namespace Quabetor.Modules.SchoolDynamic.Views
{
    /// <summary>
    /// UCCommentList.xaml 的交互逻辑
    /// </summary>
    public partial class UCCommentList : UserControl
    {
        public UCCommentList(string objectId, string adderId)
        {
            InitializeComponent();
            //给评论列表传值
            UCCommentListViewModel vm = (UCCommentListViewModel)this.DataContext;
            vm.ObjectId = objectId;
            vm.AdderId = adderId;
        }
    }
}
