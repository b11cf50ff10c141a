/*
 * Dialog for adding a class. The constructor passes the preselected year and grade to the view
 * model held in DataContext.
 */
using System.Windows;
using Quabetor.HttpRequest.Models;
using Quabetor.Modules.BaseInfoManage.ViewModels.ClassInfo;

namespace Quabetor.Modules.BaseInfoManage.Views.ClassInfo
{
    /// <summary>
    /// AddClassWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddClassWindow : Window
    {
        public AddClassWindow(DicModel year, DicModel grade)
        {
            InitializeComponent();

            // Relies on InitializeComponent having set DataContext to an AddClassViewModel. Any
            // other type fails the cast, and null fails on the next line.
            AddClassViewModel vm = (AddClassViewModel)this.DataContext;
            vm.DefaultYear = year;
            vm.DefaultGrade = grade;
        }
    }
}
