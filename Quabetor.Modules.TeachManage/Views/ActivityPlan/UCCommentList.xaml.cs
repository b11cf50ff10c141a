/*
 * A comment-list control built with the teacher ID and activity ID whose comments it shows. Both
 * IDs are kept as settable properties, and the control notifies its host of edits through
 * ChangedComment, passing an integer type.
 */
using IxroVo.CoreLibrary;
using IxroVo.CoreLibrary.PublicLib;
using IxroVo.ShareLibrary.Models;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using System.Windows;
using System.Windows.Controls;
using Quabetor.HttpRequest;
using IxroVo.ShareLibrary;

namespace Quabetor.Modules.TeachManage.Views.ActivityPlan
{
    /// <summary>
    /// 评论列表
    /// </summary>
    public partial class UCCommentList : UserControl
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public UCCommentList(string teacherId,string activityId)
        {
            InitializeComponent();
            // These are assigned after InitializeComponent, so anything that reads them during
            // XAML construction sees null.
            TeacherId = teacherId;
            ActivityId = activityId;
        }

        #region Properties
        /// <summary>
        /// 兼职老师Id
        /// </summary>
        public string TeacherId { get; set; }

        /// <summary>
        /// 活动ID
        /// </summary>
        public string ActivityId { get; set; }
        #endregion

        #region Events
        /// <summary>
        /// 修改评论列表委托
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="type">标识修改了评论 2018-11</param>
        public delegate void ChangedCommentHandler(object sender,int type);

        /// <summary>
        /// 修改评论列表事件
        /// </summary>
        public event ChangedCommentHandler ChangedComment;

        /// <summary>
        /// 触发修改评论列表事件
        /// </summary>
        /// <param name="type">标识修改了评论 2018-11</param>
        public void OnChangedComment(int type)
        {
            // The type value is forwarded exactly as given; with no subscriber, the call does
            // nothing.
            if (ChangedComment != null)
            {
                ChangedComment(this, type);
            }
        }
        #endregion
    }
}
