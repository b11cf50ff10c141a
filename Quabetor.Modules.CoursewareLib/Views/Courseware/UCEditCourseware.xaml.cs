/*
 * A WPF control that hosts a CefSharp browser for adding or editing courseware. The parameterless
 * constructor sets add mode, and the id constructor switches to edit mode and keeps the id. After
 * each main-frame load, a script hides the page scrollbars and measures the page height. That
 * height is applied to the browser on the UI thread, and then IsWebBrowserLoaded is set. Hosts
 * learn of closing through Closed, which OnClosed raises.
 */
using CefSharp;
using CefSharp.Wpf;
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models.Courseware;
using Quabetor.Modules.CoursewareLib.ViewModels.Courseware;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Quabetor.Modules.CoursewareLib.Views.Courseware
{
    /// <summary>
    /// UCEditCourseware.xaml 的交互逻辑
    /// </summary>
    public partial class UCEditCourseware : UserControl
    {
        /// <summary>
        /// 是否是新增
        /// </summary>
        public bool IsAdd { get; set; }

        /// <summary>
        /// 课件Id，编辑时要用到
        /// </summary>
        public string CoursewareId { get; set; }

        public bool IsWebBrowserLoaded { get; set; }

        public bool IsCloseWindow { get; set; } = true;


        public delegate void ClosedHandler(object sender);

        //关闭事件
        public event ClosedHandler Closed;

        //关闭事件
        public void OnClosed()
        {
            if (Closed != null)
            {
                Closed(this);
            }
        }

        public UCEditCourseware()
        {
            InitializeComponent();
            // Subscribed in the constructor, so every later main-frame load gets measured and
            // resized.
            cefBrowser.FrameLoadEnd += CefBrowser_FrameLoadEnd;
            IsAdd = true;
        }

        /// <summary>
        /// The chained constructor runs first, so IsAdd goes from true to false here.
        /// </summary>
        public UCEditCourseware(string id) : this()
        {
            this.IsAdd = false;
            this.CoursewareId = id;
        }

        private void CefBrowser_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            // Iframes raise FrameLoadEnd too; filtering keeps a subframe from resizing the
            // browser.
            if (e.Frame.IsMain)
            {
                string script = "(function() {document.body.style.overflow = 'hidden'; var body = document.body, html = document.documentElement; return  Math.max( body.scrollHeight, body.offsetHeight, html.clientHeight, html.scrollHeight, html.offsetHeight ); })();";
                e.Browser.MainFrame.EvaluateScriptAsync(script).ContinueWith(t =>
                {
                    // A faulted task is ignored, leaving the height unchanged and
                    // IsWebBrowserLoaded false.
                    if (!t.IsFaulted)
                    {
                        var response = t.Result;
                        // If the script fails, the control's current ActualHeight is used, so the
                        // browser keeps its size.
                        var height = response.Success ? (response.Result ?? "null") : this.ActualHeight;
                        // The continuation runs off the UI thread, so WPF properties must be set
                        // through the Dispatcher.
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            cefBrowser.Height = Convert.ToDouble(height);
                            IsWebBrowserLoaded = true;
                        }));
                    }
                });
            }
        }
    }
}
