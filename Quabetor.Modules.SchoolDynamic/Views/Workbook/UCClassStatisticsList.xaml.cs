/*
 * Code-behind with no logic of its own: the constructor only builds the class statistics list from
 * its XAML.
 */
using System.Windows.Controls;

namespace Quabetor.Modules.SchoolDynamic.Views.Workbook
{
    /// <summary>
    /// UCClassStatisticsList.xaml 的交互逻辑
    /// </summary>
    public partial class UCClassStatisticsList : UserControl
    {
        public UCClassStatisticsList()
        {
            InitializeComponent();
        }
    }
}
