using System.Windows;
using System.Windows.Controls;

namespace Quabetor.Modules.Setting.Views.Role
{
    /// <summary>
    /// UCRoleModule.xaml 的交互逻辑
    /// </summary>
    public partial class UCRoleModule : UserControl
    {
        /// <summary>
        /// 默认构造
        /// </summary>
        public UCRoleModule()
        {
            // Only loads the markup; no handlers are attached here.
            InitializeComponent();
        }
    }
}
