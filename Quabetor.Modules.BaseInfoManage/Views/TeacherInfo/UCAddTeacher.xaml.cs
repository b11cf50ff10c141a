/*
 * Add/edit teacher control. The parameterless constructor marks a new record. The id constructor
 * marks an existing record and hides the class label and picker. The Closed event lets the host
 * learn when the control asks to be dismissed.
 */
using System.Windows;
using System.Windows.Controls;
using IxroVo.CoreLibrary.PublicLib;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;

namespace Quabetor.Modules.BaseInfoManage.Views.TeacherInfo
{
    /// <summary>
    /// UCAddTeacher.xaml 的交互逻辑
    /// </summary>
    public partial class UCAddTeacher : UserControl
    {
        public string Id { get; set; }

        public bool IsNew { get; set; }

        public UCAddTeacher()
        {
            InitializeComponent();
            this.IsNew = true;
        }

        /// <summary>
        /// Chained to this() so the controls exist before they are collapsed, and IsNew is then
        /// overridden to false.
        /// </summary>
        public UCAddTeacher(string id):this()
        {
            this.Id = id;
            this.IsNew = false;
            txtClass.Visibility = Visibility.Collapsed;
            cBoxClass.Visibility = Visibility.Collapsed;
        }

        // 定义关闭弹窗时执行的回调方法
        public delegate void ClosedHandler(object sender);

        // 隐藏弹窗事件
        public event ClosedHandler Closed;

        // 弹窗关闭事件触发函数
        public void OnClosed()
        {
            // Closed is raised only when a handler is attached; with none, the call does nothing.
            if (Closed != null)
            {
                Closed(this);
            }
        }
    }
}
