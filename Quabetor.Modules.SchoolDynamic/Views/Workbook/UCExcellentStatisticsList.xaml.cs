/*
 * Code-behind with no logic of its own: the constructor only builds the excellent works statistics
 * list from its XAML.
 */
using System.Windows.Controls;

namespace Quabetor.Modules.SchoolDynamic.Views.Workbook
{
    /// <summary>
    /// UCExcellentStatisticsList.xaml 的交互逻辑
    /// </summary>
    public partial class UCExcellentStatisticsList : UserControl
    {
        public UCExcellentStatisticsList()
        {
            InitializeComponent();
        }
    }
}
