/*
 * Hosts a web-based theme editor in a CefSharp browser. The constructor points the browser at the
 * editor URL and records either a grade id (adding) or a theme id (editing). When the main frame
 * finishes loading, a script hides the page's scrollbars and returns the document height. The
 * browser is then resized to that height on the UI thread, so the surrounding layout scrolls
 * instead of the page. IsWebBrowserLoaded is set after the resize, and the progress bar is hidden.
 * Callers raise Closed through OnClosed with an AddThemeModel.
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
    /// UCEditTheme.xaml 的交互逻辑
    /// </summary>
    public partial class UCEditTheme : UserControl
    {
        public delegate void ClosedHandler(object sender,AddThemeModel model);
        public event ClosedHandler Closed;

        /// <summary>
        /// A new GUID gives an added theme an id from the start; edit mode replaces it with the
        /// given theme id.
        /// </summary>
        private string themeId = Guid.NewGuid().ToString();
        public string ThemeId
        {
            get { return themeId; }
            set { themeId = value; }
        }

        private string gradeId;
        /// <summary>
        /// 年级Id
        /// </summary>
        public string GradeId
        {
            get { return gradeId; }
            set { gradeId = value; }
        }

        /// <summary>
        /// 是否是添加主题，否则为修改主题
        /// </summary>
        public bool IsAdd { get; set; }

        /// <summary>
        /// 网页编辑器是否加载
        /// </summary>
        public bool IsWebBrowserLoaded { get; set; }

        /// <summary>
        /// 构造主题编辑页面
        /// </summary>
        /// <param name="id">IsAdd==true则为年级Id，否则为主题Id</param>
        /// <param name="isAdd"></param>
        public UCEditTheme(string id,bool isAdd)
        {
            InitializeComponent();
            // The handler is attached before Address is set, so the first page load is caught.
            cefBrowser.FrameLoadEnd += CefBrowser_FrameLoadEnd;
            cefBrowser.Address = ConfigBase.QuabetorEditorUrl;
            IsAdd = isAdd;
            if (isAdd)
            {
                GradeId = id;
            }
            else
            {
                ThemeId = id;
            }
           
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
                        // If the script fails, the control keeps its current rendered height. For
                        // example, an ActualHeight of 600 yields a height of 600.
                        var height = response.Success ? (response.Result ?? "null") : this.ActualHeight;
                        //UI线程设置网页控件的高度
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            cefBrowser.Height = System.Convert.ToDouble(height);
                            // Stays false if the script task faulted, because this callback is
                            // only queued on success.
                            IsWebBrowserLoaded = true;
                        }));
                    }
                });
                //隐藏加载进度条
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Queued right after the main frame loads, independently of the height
                    // script's outcome.
                    ixrovoProgressBar.Visibility = Visibility.Collapsed;
                }));
            }

        }

        public void OnClosed(AddThemeModel model)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null invocation.
            ClosedHandler handler = Closed;
            if (handler != null)
                handler(this, model);
        }
    }
}
