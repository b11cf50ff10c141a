// Stand-in for CefSharp.Wpf (embedded Chromium browser control), not served here: a plain stand-in (renderer)
// that shows the address (or the HTML text it is given) as plain text and reports each load as finished.
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace CefSharp.Wpf
{
    public interface IWpfWebBrowser
    {
        Task<JavascriptResponse> EvaluateScriptAsync(string script);

        void LoadHtml(string html, string url);
    }

    public class ChromiumWebBrowser : ContentControl, IWpfWebBrowser, IBrowser
    {
        private readonly TextBlock text = new TextBlock { TextWrapping = TextWrapping.Wrap };
        private readonly IFrame mainFrame = new MainFrame();
        private string address;
        private bool loadPending;

        public ChromiumWebBrowser()
        {
            Content = text;
            // A load asked for before the control is shown ends once it is shown, as a page load would.
            Loaded += (s, e) =>
            {
                if (loadPending)
                {
                    loadPending = false;
                    EndLoad();
                }
            };
        }

        /// <summary>
        /// Raised when a page has loaded (here: after Address is set or LoadHtml is called, once the control is shown).
        /// </summary>
        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;

        public string Address
        {
            get { return address; }
            set
            {
                address = value;
                text.Text = value;
                Load();
            }
        }

        public IWpfWebBrowser WebBrowser
        {
            get { return this; }
        }

        public IFrame MainFrame
        {
            get { return mainFrame; }
        }

        /// <summary>
        /// Page script could call the object under this name; no page script runs in this stand-in.
        /// </summary>
        public void RegisterJsObject(string name, object objectToBind, bool isAsync)
        {
        }

        public void LoadHtml(string html, string url)
        {
            address = url;
            text.Text = html;
            Load();
        }

        public Task<JavascriptResponse> EvaluateScriptAsync(string script)
        {
            return mainFrame.EvaluateScriptAsync(script);
        }

        private void Load()
        {
            if (IsLoaded)
            {
                EndLoad();
            }
            else
            {
                loadPending = true;
            }
        }

        private void EndLoad()
        {
            // Raised after layout, so handlers that size the browser from ActualHeight see measured sizes.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var handler = FrameLoadEnd;
                if (handler != null)
                {
                    handler(this, new FrameLoadEndEventArgs(this, mainFrame));
                }
            }), DispatcherPriority.ContextIdle);
        }
    }
}
