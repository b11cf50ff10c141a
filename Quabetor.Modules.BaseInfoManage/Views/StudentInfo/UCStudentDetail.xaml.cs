/*
 * Shows one student's details: InitializeComponent must run first, since the XAML creates the view
 * model as DataContext, and the constructor then gives it the student id.
 */
using System.Windows.Controls;
using Quabetor.Modules.BaseInfoManage.ViewModels.StudentInfo;

namespace Quabetor.Modules.BaseInfoManage.Views.StudentInfo
{
    /// <summary>
    /// UCStudentDetail.xaml 的交互逻辑
    /// </summary>
    public partial class UCStudentDetail : UserControl
    {
        public UCStudentDetail(string studentId)
        {
            InitializeComponent();

            ((UCStudentDetailViewModel)this.DataContext).StudentId = studentId;
        }
    }
}
