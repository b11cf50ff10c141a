/*
 * Edit control for a school year. The constructor copies the given year into the view model that
 * the XAML sets as DataContext. The Closed event tells the host when the control asks to be
 * dismissed.
 */
using System.Windows;
using System.Windows.Controls;
using Quabetor.HttpRequest.Models.SchoolYear;
using Quabetor.Modules.BaseInfoManage.ViewModels.YearManage;

namespace Quabetor.Modules.BaseInfoManage.Views.YearManage
{
    /// <summary>
    /// UCEditYear.xaml 的交互逻辑
    /// </summary>
    public partial class UCEditYear : UserControl
    {
        public UCEditYear(SchoolYearListModel year)
        {
            InitializeComponent();

            // The cast throws if DataContext is another type. A null DataContext would make the
            // next line throw.
            UCEditYearViewModel vm = (UCEditYearViewModel)this.DataContext;
            vm.YearInfo = year;
            vm.YearName = year.YearName;
            vm.YearStartDate = year.StartDate;
            vm.YearEndDate = year.EndDate;
            // Semester dates are copied only for exactly two semesters, with index 0 as first and
            // 1 as second. Any other count leaves the semester fields at their view-model values.
            if (year.SemesterList != null && year.SemesterList.Count == 2)
            {
                vm.FirstSemesterStartDate = year.SemesterList[0].StartDate;
                vm.FirstSemesterEndDate = year.SemesterList[0].EndDate;
                vm.SecondSemesterStartDate = year.SemesterList[1].StartDate;
                vm.SecondSemesterEndDate = year.SemesterList[1].EndDate;
            }
        }

        // 定义关闭弹窗时执行的回调方法
        public delegate void ClosedHandler(object sender);

        // 隐藏弹窗事件
        public event ClosedHandler Closed;

        // 弹窗关闭事件触发函数
        public void OnClosed()
        {
            // Closed is raised only when a handler is attached.
            if (Closed != null)
            {
                Closed(this);
            }
        }
    }
}
