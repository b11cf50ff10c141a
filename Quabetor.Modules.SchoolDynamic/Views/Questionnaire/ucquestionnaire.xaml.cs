/*
 * Hosts an embedded CefSharp browser showing the questionnaire page. The query string carries the
 * JWT token, the user id as adderId, the school id as authorId and a fixed isChildPlat=1, and a
 * JsEvent is exposed to the page as callWpf. When the main frame finishes loading, the progress
 * bar is hidden and the browser shown on the UI thread.
 */
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Quabetor.Modules.SchoolDynamic.Views.Questionnaire
{
    /// <summary>
    /// UCQuestionnaire.xaml 的交互逻辑
    /// </summary>
    public partial class UCQuestionnaire : UserControl
    {
        public UCQuestionnaire()
        {
            InitializeComponent();
            // The load handler and the script object are attached before Address is set, so the
            // first navigation has both.
            cefBrowser.FrameLoadEnd += CefBrowser_FrameLoadEnd;
            cefBrowser.RegisterJsObject("callWpf", new JsEvent(this), true);
            cefBrowser.Address = string.Format("{0}?token={1}&adderId={2}&authorId={3}&isChildPlat=1",
                ConfigBase.QuestionnaireUrl,
                ConfigBase.JWTToken,
                ConfigBase.UserId,
                ConfigBase.SchoolId
                );
        }
        /// <summary>
        /// 页面加载完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CefBrowser_FrameLoadEnd(object sender, CefSharp.FrameLoadEndEventArgs e)
        {
            // Child-frame loads are skipped; the dispatcher moves the visibility change onto the
            // WPF thread.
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
