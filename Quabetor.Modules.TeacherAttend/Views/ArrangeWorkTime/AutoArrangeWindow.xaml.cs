/*
 * Opens a window for automatic work-time arranging and passes the caller's start and end dates to
 * the view model that the markup puts in DataContext.
 */
using IxroVo.ControlLibrary;
using Quabetor.Modules.TeacherAttend.ViewModels.ArrangeWorkTime;
using System;
using System.Windows;

namespace Quabetor.Modules.TeacherAttend.Views.ArrangeWorkTime
{
    /// <summary>
    /// AutoArrangeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AutoArrangeWindow : Window
    {
        private AutoArrangeViewModel vm = null;

        public AutoArrangeWindow(DateTime startDate, DateTime endDate)
        {
            InitializeComponent();
            // DataContext is read after InitializeComponent has applied the markup; if it is not
            // an AutoArrangeViewModel, the as cast gives null and the next line throws.
            vm = this.DataContext as AutoArrangeViewModel;
            this.vm.StartDate = startDate;
            this.vm.EndDate = endDate;
        }
    }
}
