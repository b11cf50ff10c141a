/*
 * Shows courseware in a Chromium browser sized to its page. When the main frame finishes loading,
 * a script hides the page's scrollbars and returns the document height, and the browser is set to
 * that height so an outer container scrolls instead. DelCourewared lets other code report a
 * deletion status, raised through OnDelCourewared.
 */
using CefSharp;
using System;
using System.Windows.Controls;

namespace Quabetor.Modules.CoursewareLib.Views.Courseware
{
    /// <summary>
    /// UCCoursewareDetail.xaml 的交互逻辑
    /// </summary>
    public partial class UCCoursewareDetail : UserControl
    {
        public string CoursewareId { get; set; }

        public UCCoursewareDetail()
        {
            this.InitializeComponent();

            this.cefBrowser.FrameLoadEnd += CefBrowser_FrameLoadEnd;
        }

        public UCCoursewareDetail(string id) : this()
        {
            this.CoursewareId = id;
        }

        private void CefBrowser_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            // Sub-frame loads are ignored, so only the top document sets the height.
            if (e.Frame.IsMain)
            {
                e.Browser.MainFrame.EvaluateScriptAsync("(function() {document.body.style.overflow = 'hidden'; var body = document.body, html = document.documentElement; return  Math.max( body.scrollHeight, body.offsetHeight, html.clientHeight, html.scrollHeight, html.offsetHeight ); })();").ContinueWith(t =>
                {
                    if (!t.IsFaulted)
                    {
                        var response = t.Result;
                        // If the script fails, the control's current height is kept.
                        var result = (response.Success ? (response.Result ?? "null") : this.ActualHeight);

                        // The continuation runs off the UI thread, so the height is set through
                        // the Dispatcher.
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.cefBrowser.Height = Convert.ToDouble(result);
                        }));
                    }
                });
            }
        }

        public delegate void DelCourewaredHandler(object sender,int status);
        public event DelCourewaredHandler DelCourewared;

        public void OnDelCourewared(int status)
        {
            DelCourewared?.Invoke(this,status);
        }
    }
}
