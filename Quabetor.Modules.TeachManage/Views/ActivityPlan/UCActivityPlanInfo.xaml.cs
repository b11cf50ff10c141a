/*
 * A user control for one weekly activity-plan entry. It holds the entry's record ID and whether
 * the entry belongs to a class or a grade. It tells its host about changes through two events:
 * DeleteActivityComplated after a deletion, and Changed with a name when the bound courseware
 * changes. Each On... method raises its event only when a handler is attached.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary;
using IxroVo.CoreLibrary.PublicLib;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.Courseware;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;

namespace Quabetor.Modules.TeachManage.Views.ActivityPlan
{
    /// <summary>
    /// 活动计划信息
    /// </summary>
    public partial class UCActivityPlanInfo : UserControl
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public UCActivityPlanInfo()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="weekActivityId">周活动表ID</param>
        public UCActivityPlanInfo(string weekActivityId, int sourceType)
            : this()
        {
            WeekActivityId = weekActivityId;
            // sourceType 0 marks a class entry and 1 a grade entry; any other value, e.g. 2,
            // leaves both IsClass and IsGrade false, and the two are never both true.
            IsClass = sourceType == 0;
            IsGrade = sourceType == 1;
        }

        #region Properties
        /// <summary>
        /// 周活动表ID
        /// </summary>
        public string WeekActivityId { get; set; }

        /// <summary>
        /// 是否是年级
        /// </summary>
        public bool IsGrade { get; set; }

        /// <summary>
        /// 是否是班级
        /// </summary>
        public bool IsClass { get; set; }
       #endregion

        #region events
        /// <summary>
        /// 删除声明触发委托
        /// </summary>
        /// <param name="sender"></param>
        public delegate void DeleteActivityComplatedHandler(object sender);

        /// <summary>
        /// 删除安排时间触发事件
        /// </summary>
        public event DeleteActivityComplatedHandler DeleteActivityComplated;

        /// <summary>
        /// 触发删除安排时间事件
        /// </summary>
        public void OnDeleteActivityComplated()
        {
            // Raised with only the sender; without a subscriber, nothing happens.
            if (DeleteActivityComplated != null)
            {
                DeleteActivityComplated(this);
            }
        }

        /// <summary>
        /// 修改绑定课件触发委托
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="name"></param>
        public delegate void ChangedHandler(object sender,string name);

        /// <summary>
        /// 修改绑定课件触发事件
        /// </summary>
        public event ChangedHandler Changed;

        /// <summary>
        /// 触发修改绑定课件事件
        /// </summary>
        public void OnChanged(string name)
        {
            // The name is passed through unchanged, and without a subscriber the call does
            // nothing.
            if (Changed != null)
            {
                Changed(this, name);
            }
        }

        #endregion
    }
}
