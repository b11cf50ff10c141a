/*
 * Window that keeps the course-editing view model its caller passes in, plus a basic-info model
 * that starts as a fresh instance.
 */
using Quabetor.Modules.CoursewareLib.Models;
using Quabetor.Modules.CoursewareLib.ViewModels.Courseware;
using System.Windows;

namespace Quabetor.Modules.CoursewareLib.Views.Courseware
{
    /// <summary>
    /// CoursewareInfoWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CoursewareInfoWindow : Window
    {
        public UCEditCoursewareViewModel CourseDetailVM { get; set; }
        public AddCourseBasicInfoModel CourseInfo { get; set; } = new AddCourseBasicInfoModel();

        public CoursewareInfoWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the XAML loads before the view model is
        /// stored.
        /// </summary>
        public CoursewareInfoWindow(UCEditCoursewareViewModel vm) : this()
        {
            this.CourseDetailVM = vm; 
        }
    }
}
