/*
 * A control for choosing an activity plan. It is built with an AddPlanToWeekModel and reports its
 * outcome to the host through Closed, which carries the selected WeekActivityListModel.
 */
using IxroVo.ShareLibrary.Models;
using IxroVo.CoreLibrary;
using System.Windows;
using System.Windows.Controls;
using IxroVo.CoreLibrary.PublicLib;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Newtonsoft.Json;
using Quabetor.HttpRequest;
using IxroVo.ShareLibrary.Models.TeachManage;

namespace Quabetor.Modules.TeachManage.Views.ActivityPlan
{
    /// <summary>
    /// 选择活动计划
    /// </summary>
    public partial class UCSelectActivityPlan : UserControl
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public UCSelectActivityPlan(AddPlanToWeekModel model)
        {
            InitializeComponent();
            // Stored as given, with no null check, and still replaceable later through the public
            // setter.
            AddModel = model;
        }

        /// <summary>
        /// 添加模型
        /// </summary>
        public AddPlanToWeekModel AddModel { get; set; }

        #region Events
        /// <summary>
        /// 关闭窗体委托
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="model">选中的记录</param>
        public delegate void ClosedHandler(object sender, WeekActivityListModel model);

        /// <summary>
        /// 关闭窗体事件
        /// </summary>
        public event ClosedHandler Closed;

        /// <summary>
        /// 触发关闭窗体事件
        /// </summary>
        /// <param name="model">选中的记录</param>
        public void OnClosed(WeekActivityListModel model)
        {
            // Forwards the model unchanged; with no subscriber, the call does nothing and the
            // selection is lost.
            if (Closed != null)
            {
                Closed(this,model);
            }
        }
        #endregion

    }
}
