/*
 * Code-behind with no logic of its own: the constructor only builds the student statistics list
 * from its XAML.
 */
using System.Windows.Controls;

namespace Quabetor.Modules.SchoolDynamic.Views.Workbook
{
    /// <summary>
    /// UCStudentStatisticsList.xaml 的交互逻辑
    /// </summary>
    public partial class UCStudentStatisticsList : UserControl
    {
        public UCStudentStatisticsList()
        {
            InitializeComponent();
        }
    }
}
