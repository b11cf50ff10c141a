/*
 * Code-behind with no logic of its own: the constructor only builds the personal info view from
 * its XAML.
 */
using System.Windows.Controls;

namespace Quabetor.Modules.Setting.Views
{
    /// <summary>
    /// UCPersonalInfo.xaml 的交互逻辑
    /// </summary>
    public partial class UCPersonalInfo : UserControl
    {
        public UCPersonalInfo()
        {
            InitializeComponent();
        }
    }
}
