/*
 * Hosts the usage statistics view; the constructor just builds the XAML content, so its behaviour
 * comes entirely from the markup and its bindings.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using IxroVo.ControlLibrary;
using System.Windows.Media.Media3D;
using IxroVo.ShareLibrary;
using Quabetor.Modules.TeachManage.ViewModels.TeachPlan;

namespace Quabetor.Modules.TeachManage.Views.TeachPlan
{
    /// <summary>
    /// UCUseStatistics.xaml 的交互逻辑
    /// </summary>
    public partial class UCUseStatistics
    {
        public UCUseStatistics()
        {
            InitializeComponent();
        }
    }
}
