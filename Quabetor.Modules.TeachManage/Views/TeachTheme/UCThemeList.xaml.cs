/*
 * A theme list control that passes requests to open a sub-window out to its host. OnOpenSubWindow
 * raises the OpenSubWindow event with the given sender and title, so a subscriber can open the
 * window.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.Modules.TeachManage.ViewModels;
using Quabetor.Modules.TeachManage.ViewModels.TeachTheme;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Quabetor.Modules.TeachManage.Views.TeachTheme
{
    /// <summary>
    /// UCThemeList.xaml 的交互逻辑
    /// </summary>
    public partial class UCThemeList : UserControl
    {
        public delegate void OpenSubWindowHandler(object sender, string title);
        /// <summary>
        /// 外包子窗体事件
        /// </summary>
        public event OpenSubWindowHandler OpenSubWindow;

        /// <summary>
        /// 外包子窗体方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="title"></param>
        public void OnOpenSubWindow(object sender, string title)
        {
            // A local copy keeps the handler from becoming null between the check and the call if
            // it is unsubscribed concurrently.
            OpenSubWindowHandler handler = OpenSubWindow;
            if (handler != null)
                handler(sender, title);
        }

        public UCThemeList()
        {
            InitializeComponent();
        }
    }
}
