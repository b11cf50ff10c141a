/*
 * Class statistics control that exposes OpenSubWindow, raised through OnOpenSubWindow with a
 * sender and a title for whichever host subscribes.
 */
using Quabetor.Modules.StudentAttend.ViewModels;

namespace Quabetor.Modules.StudentAttend.Views
{
    public partial class UCClassStatistics
    {
        public UCClassStatistics()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 自定义的委托成员
        /// </summary>
        public delegate void OpenSubWindowHandler(object sender, string title);
        /// <summary>
        /// 自定义的事件成员
        /// </summary>
        public event OpenSubWindowHandler OpenSubWindow;

        /// <summary>
        /// 触发自定义事件的函数方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="title"></param>
        public void OnOpenSubWindow(object sender, string title)
        {
            // With no subscribers, raising the event does nothing.
            if (OpenSubWindow != null)
            {
                OpenSubWindow(sender, title);   //激活自定义事件
            }
        }
    }
}
