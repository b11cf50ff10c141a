/*
 * Code-behind for the school year list control; the constructor only loads the XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quabetor.Modules.BaseInfoManage.Views.YearManage
{
    /// <summary>
    /// UCYearList.xaml 的交互逻辑
    /// </summary>
    public partial class UCYearList : UserControl
    {
        public UCYearList()
        {
            InitializeComponent();
        }
    }
}
