/*
 * A WPF control for a school courseware list that exposes an OpenSubWindow event, letting a host
 * open a titled child window when OnOpenSubWindow is called.
 */
using CefSharp.Wpf;
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models.Courseware;
using System.Windows;
using System.Windows.Controls;

namespace Quabetor.Modules.CoursewareLib.Views.Courseware
{
    /// <summary>
    /// UCSchoolCoursewareList.xaml 的交互逻辑
    /// </summary>
    public partial class UCSchoolCoursewareList : UserControl
    {
        public delegate void OpenSubWindowHandler(object sender, string title);

        public event OpenSubWindowHandler OpenSubWindow;

        /// <summary>
        /// 触发打开子窗体事件OnOpenSubWindow
        /// </summary>
        /// <param name="sender"></param>
        public void OnOpenSubWindow(object sender, string title)
        {
            // With no subscribers the call does nothing; the caller's sender is passed through,
            // not this control.
            if (OpenSubWindow != null)
            {
                OpenSubWindow(sender, title);
            }
        }

        public UCSchoolCoursewareList()
        {
            InitializeComponent();
        }
    }
}
