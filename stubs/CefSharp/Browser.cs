// Stand-in for CefSharp (embedded Chromium browser), not served here: a plain stand-in (renderer) that runs no page script.
using System;
using System.Threading.Tasks;

namespace CefSharp
{
    /// <summary>
    /// A script's outcome. With no script engine here every script answers Success = false.
    /// </summary>
    public class JavascriptResponse
    {
        public bool Success { get; set; }

        public object Result { get; set; }
    }

    public interface IFrame
    {
        bool IsMain { get; }

        Task<JavascriptResponse> EvaluateScriptAsync(string script);
    }

    public interface IBrowser
    {
        IFrame MainFrame { get; }
    }

    public class FrameLoadEndEventArgs : EventArgs
    {
        public FrameLoadEndEventArgs(IBrowser browser, IFrame frame)
        {
            Browser = browser;
            Frame = frame;
        }

        public IBrowser Browser { get; private set; }

        public IFrame Frame { get; private set; }
    }

    /// <summary>
    /// The page's only frame.
    /// </summary>
    internal class MainFrame : IFrame
    {
        public bool IsMain
        {
            get { return true; }
        }

        public Task<JavascriptResponse> EvaluateScriptAsync(string script)
        {
            return Task.FromResult(new JavascriptResponse { Success = false });
        }
    }
}
