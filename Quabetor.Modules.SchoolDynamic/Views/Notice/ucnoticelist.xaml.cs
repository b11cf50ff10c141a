/*
 * Code-behind for a notice list control that does nothing beyond loading its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quabetor.Modules.SchoolDynamic.Views.Notice
{
    /// <summary>
    /// UCNoticeList.xaml 的交互逻辑
    /// </summary>
    public partial class UCNoticeList : UserControl
    {
        public UCNoticeList()
        {
            InitializeComponent();
        }
    }
}
