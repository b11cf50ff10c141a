/*
 * Hosts the plan list view and exposes two events, OpenSubWindow with a title and CloseSubWindow,
 * so a parent can open or close a sub-window when the view asks.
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
    /// UCPlanList.xaml 的交互逻辑
    /// </summary>
    public partial class UCPlanList
    {
        public delegate void OpenSubWindowHandler(object sender, string title);

        public event OpenSubWindowHandler OpenSubWindow;

        /// <summary>
        /// Both raisers pass the given sender straight through and do nothing when no handler is
        /// attached.
        /// </summary>
        public void OnOpenSubWindow(object sender, string title)
        {
            if (OpenSubWindow != null)
            {
                OpenSubWindow(sender, title);
            }
        }

        public delegate void CloseSubWindowHandler(object sender);

        public event CloseSubWindowHandler CloseSubWindow;

        public void OnCloseSubWindow(object sender)
        {
            if (CloseSubWindow != null)
            {
                CloseSubWindow(sender);
            }
        }

        public UCPlanList()
        {
            InitializeComponent();
        }
    }
}
