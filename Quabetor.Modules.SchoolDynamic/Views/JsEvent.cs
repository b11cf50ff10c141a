/*
 * Object a web page calls into; it keeps the control that shows the page so each call can be moved
 * to that control's UI thread and can use its window as the owner of any dialog it opens.
 */
using IxroVo.ShareLibrary.Views;
using Quabetor.Modules.SchoolDynamic.Views.SchoolNews;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Quabetor.Modules.SchoolDynamic.Views
{
    /// <summary>
    /// 网页（班级动态、园内资讯、调查问卷）以 callWpf 调用的对象
    /// </summary>
    public class JsEvent
    {
        UserControl owner;  //显示网页的界面

        public JsEvent(UserControl owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// 打开资讯的评论列表（回复、删除）；网页在浏览器线程调用，转到界面线程
        /// </summary>
        public void ShowComment(string newsId, string adderId)
        {
            // BeginInvoke queues the work and returns at once, so the page's call doesn't wait
            // while the modal comment window is open.
            owner.Dispatcher.BeginInvoke(new Action(() =>
            {
                TemplateWindow templateWindow = new TemplateWindow();
                templateWindow.Title = "评论详情";
                // GetWindow finds the window holding the page's control; it gives null when the
                // control is not in a window.
                templateWindow.Owner = Window.GetWindow(owner);
                templateWindow.AddChild(new UCNewsCommentList(newsId, adderId));
                templateWindow.ShowDialog();
            }));
        }
    }
}
