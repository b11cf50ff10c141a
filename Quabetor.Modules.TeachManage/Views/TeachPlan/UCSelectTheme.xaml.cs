/*
 * Hosts a theme picker for one grade level and reports the choice to its owner through the Closed
 * event.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using IxroVo.ControlLibrary;
using System.Windows.Media.Media3D;
using Quabetor.Modules.TeachManage.ViewModels.TeachPlan;
using Quabetor.HttpRequest.Models;

namespace Quabetor.Modules.TeachManage.Views.TeachPlan
{
    /// <summary>
    /// UCSelectTheme.xaml 的交互逻辑
    /// </summary>
    public partial class UCSelectTheme
    {
        public delegate void ClosedHandler(object sender, string themeId, string themeName);
        public event ClosedHandler Closed;
        /// <summary>
        /// Always passes this control as sender, with the chosen id and name; with no handler
        /// attached nothing is notified.
        /// </summary>
        public void OnClosed(string themeId, string themeName)
        {
            if (Closed != null)
            {
                Closed(this, themeId, themeName);
            }
        }

        public string GradeLevel { get; set; }

        public UCSelectTheme(string gradeLevel)
        {
            InitializeComponent();
            // Assigned after InitializeComponent, so GradeLevel is still null while the XAML is
            // being built.
            GradeLevel = gradeLevel;
        }
    }
}
