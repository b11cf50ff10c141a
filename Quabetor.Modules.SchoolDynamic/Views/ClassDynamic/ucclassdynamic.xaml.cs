/*
 * Hosts an embedded CefSharp browser that shows the class dynamic web page. It passes the JWT
 * token, school id, user id, app id and API address as query parameters and exposes a JsEvent
 * object to the page under the name callWpf. Once the main frame finishes loading, the progress
 * bar is hidden and the browser is shown.
 */
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Quabetor.Modules.SchoolDynamic.Views.ClassDynamic
{
    /// <summary>
    /// UCClassDynamic.xaml 的交互逻辑
    /// </summary>
    public partial class UCClassDynamic : UserControl
    {
        public UCClassDynamic()
        {
            InitializeComponent();
            // The load handler and the script object are attached before Address is set, so the
            // first navigation already has both.
            cefBrowser.FrameLoadEnd += CefBrowser_FrameLoadEnd;
            cefBrowser.RegisterJsObject("callWpf", new JsEvent(this), true);
            // string.Format inserts the values without URL escaping.
            cefBrowser.Address = string.Format("{0}?token={1}&schoolID={2}&userId={3}&appid={4}&api={5}",
                ConfigBase.ClassDynamicUrl,
                ConfigBase.JWTToken,
                ConfigBase.SchoolId,
                ConfigBase.UserId,
                HttpRequestBase.APPID,
                ConfigBase.SoftConfigInfo.ApiUrl
                );
        }

        /// <summary>
        /// 页面加载完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CefBrowser_FrameLoadEnd(object sender, CefSharp.FrameLoadEndEventArgs e)
        {
            // Only the main frame counts, so child-frame loads are ignored; the dispatcher call is
            // needed because CefSharp raises this event outside the WPF UI thread.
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
