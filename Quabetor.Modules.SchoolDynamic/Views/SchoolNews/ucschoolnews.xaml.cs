/*
 * Hosts an embedded CefSharp browser showing the school news page. The query string carries the
 * JWT token, school id, app id, API address and the current user id as adderid, and a JsEvent is
 * exposed to the page as callWpf. Once the main frame finishes loading, the dispatcher hides the
 * progress bar and shows the browser.
 */
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Quabetor.Modules.SchoolDynamic.Views.SchoolNews
{
    /// <summary>
    /// UCSchoolNews.xaml 的交互逻辑
    /// </summary>
    public partial class UCSchoolNews : UserControl
    {
        public UCSchoolNews()
        {
            InitializeComponent();
            // The load handler and the script object are attached before Address is set, so the
            // first navigation already has both.
            cefBrowser.FrameLoadEnd += CefBrowser_FrameLoadEnd;
            cefBrowser.RegisterJsObject("callWpf", new JsEvent(this), true);
            cefBrowser.Address = string.Format("{0}?token={1}&schoolID={2}&appid={3}&api={4}&adderid={5}",
                ConfigBase.SchoolNewUrl,
                ConfigBase.JWTToken,
                ConfigBase.SchoolId,
                HttpRequestBase.APPID,
                ConfigBase.SoftConfigInfo.ApiUrl,
                ConfigBase.UserId);
        }

        /// <summary>
        /// 页面加载完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CefBrowser_FrameLoadEnd(object sender, CefSharp.FrameLoadEndEventArgs e)
        {
            // Only the main frame's load reveals the browser; the change goes through the
            // dispatcher because CefSharp raises this event outside the WPF UI thread.
            if (e.Frame.IsMain)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ixrovoProgressBar.Visibility = Visibility.Hidden;
                    cefBrowser.Visibility = Visibility.Visible;
                }));
            }
        }
    }
}
