/*
 * User control for the picture-book list that exposes two events, so a host can open or close a
 * sub-window on its behalf. Each raise method forwards its arguments to subscribers and does
 * nothing when there are none.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.PublicLib;
using Quabetor.HttpRequest;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.Modules.ResourceCenter.Views.Drawbook;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Quabetor.Modules.ResourceCenter.Views.Drawbook
{
    /// <summary>
    /// UCDrawbookList.xaml 的交互逻辑
    /// </summary>
    public partial class UCDrawbookList : UserControl
    {
        public UCDrawbookList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Raised with the sender and the title of the sub-window the host should open.
        /// </summary>
        public delegate void OpenSubWindowHandler(object sender, string title);
        public event OpenSubWindowHandler OpenSubWindow;
        public void OnOpenSubWindow(object sender, String title)
        {
            if (OpenSubWindow != null)
            {
                OpenSubWindow(sender, title);
            }
        }
        /// <summary>
        /// Raised with only the sender when the host should close a sub-window.
        /// </summary>
        public delegate void CloseSubWindowHandler(object sender);
        public event CloseSubWindowHandler CloseSubWindow;
        public void OnCloseSubWindow(object sender)
        {
            if (CloseSubWindow != null)
            {
                CloseSubWindow(sender);
            }
        }

    }
}
