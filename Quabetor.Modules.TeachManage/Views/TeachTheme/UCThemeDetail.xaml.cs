/*
 * Shows a theme page in a CefSharp browser and keeps the theme's id. Whenever the main frame
 * finishes loading, a script hides the page's scrollbars and measures the document height. The
 * browser is then resized to that height on the UI thread, so the surrounding layout handles
 * scrolling.
 */
using CefSharp;
using CefSharp.Wpf;
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.Modules.TeachManage.Models;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Quabetor.Modules.TeachManage.Views.TeachTheme
{
    /// <summary>
    /// UCThemeDetail.xaml 的交互逻辑
    /// </summary>
    public partial class UCThemeDetail : UserControl
    {
        private string themeId;
        /// <summary>
        /// 主题Id
        /// </summary>
        public string ThemeId
        {
            get { return themeId; }
            set { themeId = value; }
        }

        /// <summary>
        /// 构造主题详情页面
        /// </summary>
        /// <param name="id">主题Id</param>
        public UCThemeDetail(string id)
        {
            InitializeComponent();
            ThemeId = id;
            // The constructor sets no Address, so resizing happens only after something else
            // navigates the browser.
            cefBrowser.FrameLoadEnd += CefBrowser_FrameLoadEnd;
        }

        private void CefBrowser_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            //判断是否为主框架加载完成
            if (e.Frame.IsMain)
            {
                //通过Javascript代码获取整个HTML文档高度并返回
                e.Browser.MainFrame.EvaluateScriptAsync("(function() {document.body.style.overflow = 'hidden'; var body = document.body, html = document.documentElement; return  Math.max( body.scrollHeight, body.offsetHeight, html.clientHeight, html.scrollHeight, html.offsetHeight ); })();").ContinueWith(t =>
                {
                    //判断是否成功
                    if (!t.IsFaulted)
                    {
                        //变量获取的高度
                        var response = t.Result;
                        // If the script call is not successful, the current ActualHeight is kept
                        // as the height.
                        var height = response.Success ? (response.Result ?? "null") : this.ActualHeight;
                        //UI线程设置网页控件的高度
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // The height is set through the dispatcher because this continuation
                            // does not run on the UI thread.
                            cefBrowser.Height = System.Convert.ToDouble(height);
                        }));
                    }
                });
            }

        }
    }
}
