/*
 * Code-behind with no logic; the control's content comes from its XAML.
 */
using System.Windows.Controls;

namespace Quabetor.Modules.BaseInfoManage.Views.ClassInfo
{
    /// <summary>
    /// UCClassList.xaml 的交互逻辑
    /// </summary>
    public partial class UCClassList : UserControl
    {
        public UCClassList()
        {
            InitializeComponent();
        }
    }
}
