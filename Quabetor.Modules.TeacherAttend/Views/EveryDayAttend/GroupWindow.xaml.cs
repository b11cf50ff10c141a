/*
 * Builds a window for choosing an attendance group. It shows the given teacher names and their
 * count, and exposes the chosen group through a public property.
 */
using IxroVo.ControlLibrary;
using Quabetor.HttpRequest.Models;
using System.Windows;

namespace Quabetor.Modules.TeacherAttend.Views.EveryDayAttend
{
    /// <summary>
    /// GroupWindow.xaml 的交互逻辑
    /// </summary>
    public partial class GroupWindow : Window
    {
        /// <summary>
        /// 选中的考勤组
        /// </summary>
        public DicModel SelectedAttendGroup { get; set; }

        public GroupWindow(string teachers, int count)
        {
            InitializeComponent();

            // runCount and runName come from the markup, so they exist only after
            // InitializeComponent.
            this.runCount.Text = count.ToString();
            this.runName.Text = teachers;
        }
    }
}
