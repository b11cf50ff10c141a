/*
 * A window that reports a chosen courseware item to whoever opened it: the owner subscribes to
 * SelectedCourseware, and OnSelectedCourseware raises it with this window as sender and the chosen
 * CoursewareListModel.
 */
using IxroVo.ShareLibrary;
using IxroVo.ShareLibrary.Models;
using IxroVo.CoreLibrary;
using IxroVo.CoreLibrary.PublicLib;
using System.Windows;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.Courseware;

namespace Quabetor.Modules.TeachManage.Views.ActivityPlan
{
    /// <summary>
    /// 选择课件窗口
    /// </summary>
    public partial class SelectCourseWindow : Window
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public SelectCourseWindow()
        {
            InitializeComponent();
        }

        #region Events
        /// <summary>
        /// 选择课件委托
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="model"></param>
        public delegate void SelectedCoursewareHandler(object sender, CoursewareListModel model);
        /// <summary>
        /// 选择课件事件
        /// </summary>
        public event SelectedCoursewareHandler SelectedCourseware;
        /// <summary>
        /// 触发选择课件事件
        /// </summary>
        /// <param name="model"></param>
        public void OnSelectedCourseware(CoursewareListModel model)
        {
            // With no subscriber the event is null, so the call is skipped and the selection is
            // dropped; a handler must be attached before this runs.
            if (SelectedCourseware != null)
            {
                SelectedCourseware(this, model);
            }
        }
        #endregion
    }
}
