using System.Collections.Generic;
using System.Windows;
using Quabetor.HttpRequest.Models.ClassInfo;
using Quabetor.Modules.BaseInfoManage.ViewModels.ClassInfo;

namespace Quabetor.Modules.BaseInfoManage.Views.ClassInfo
{
    /// <summary>
    /// AddGradeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddGradeWindow : Window
    {
        /// <summary>
        /// Passes the year ID and the existing grade list to the AddGradeViewModel that
        /// InitializeComponent is expected to have set as DataContext.
        /// </summary>
        public AddGradeWindow(string yearId, List<GradeListModel> gradeList)
        {
            InitializeComponent();

            // The cast must follow InitializeComponent. A DataContext of another type throws
            // InvalidCastException.
            AddGradeViewModel vm = (AddGradeViewModel)this.DataContext;
            vm.YearId = yearId;
            vm.GradeList = gradeList;
        }
    }
}
