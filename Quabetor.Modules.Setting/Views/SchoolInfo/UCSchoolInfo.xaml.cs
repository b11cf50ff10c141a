/*
 * Code-behind with no logic of its own: the constructor only builds the school info view from its
 * XAML.
 */
using System.Windows.Controls;

namespace Quabetor.Modules.Setting.Views.SchoolInfo
{
    /// <summary>
    /// UCSchoolInfo.xaml 的交互逻辑
    /// </summary>
    public partial class UCSchoolInfo : UserControl
    {
        public UCSchoolInfo()
        {
            InitializeComponent();
        }
    }
}
