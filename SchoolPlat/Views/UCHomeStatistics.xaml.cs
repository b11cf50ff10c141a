/*
 * Applies the DevExpress MetropolisLight theme to the control before InitializeComponent builds
 * its content.
 */
using DevExpress.Xpf.Core;
using System.Windows;
using System.Windows.Controls;

namespace SchoolPlat.Views
{
    /// <summary>
    /// UCHomeStatistics.xaml 的交互逻辑
    /// </summary>
    public partial class UCHomeStatistics : UserControl
    {
        public UCHomeStatistics()
        {
            DevExpress.Xpf.Core.ThemeManager.SetTheme(this, Theme.MetropolisLight);
            InitializeComponent();
        }
    }
}
