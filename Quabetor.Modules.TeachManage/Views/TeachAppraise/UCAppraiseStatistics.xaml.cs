/*
 * Hosts the appraisal statistics view built from XAML and lets a parent react to requests to open
 * a sub-window through the OpenSubWindow event.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using IxroVo.ControlLibrary;
using System.Windows.Media.Media3D;
using IxroVo.ShareLibrary;
using Quabetor.Modules.TeachManage.ViewModels.TeachAppraise;

namespace Quabetor.Modules.TeachManage.Views.TeachAppraise
{
    /// <summary>
    /// UCAppraiseStatistics.xaml 的交互逻辑
    /// </summary>
    public partial class UCAppraiseStatistics
    {
        public delegate void OpenSubWindowHandler(object sender, string title);
        public event OpenSubWindowHandler OpenSubWindow;
        /// <summary>
        /// Forwards the sender and title to subscribers; with none attached the call does nothing.
        /// </summary>
        public void OnOpenSubWindow(object sender, string title)
        {
            if (OpenSubWindow != null)
            {
                OpenSubWindow(sender, title);
            }
        }

        public UCAppraiseStatistics()
        {
            InitializeComponent();
        }
    }
}
