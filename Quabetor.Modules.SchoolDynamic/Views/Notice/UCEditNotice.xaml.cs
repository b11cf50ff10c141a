/*
 * Notice editor control: one constructor puts the view model that the XAML creates in new mode,
 * the other gives it the id of the notice to edit, and OnClosed raises Closed to whoever hosts the
 * control.
 */
using Quabetor.Modules.SchoolDynamic.ViewModels.Notice;
using System.Windows.Controls;

namespace Quabetor.Modules.SchoolDynamic.Views.Notice
{
    /// <summary>
    /// UCEditNotice.xaml 的交互逻辑
    /// </summary>
    public partial class UCEditNotice : UserControl
    {
        /// <summary>
        /// 新建通知（通知列表的添加命令打开）
        /// </summary>
        public UCEditNotice()
        {
            InitializeComponent();
            ((UCEditNoticeViewModel)this.DataContext).IsNew = true;
        }

        /// <summary>
        /// 修改通知（通知列表的修改命令打开）
        /// </summary>
        public UCEditNotice(string noticeId)
        {
            // SelectedNotice must already exist on a fresh view model or this throws; IsNew keeps
            // its default here.
            InitializeComponent();
            ((UCEditNoticeViewModel)this.DataContext).SelectedNotice.NoticeId = noticeId;
        }

        /// <summary>
        /// 保存成功后关闭
        /// </summary>
        public delegate void ClosedHandler(object sender);
        public event ClosedHandler Closed;

        public void OnClosed()
        {
            // The check avoids a NullReferenceException when no one has subscribed.
            if (Closed != null)
            {
                Closed(this);
            }
        }
    }
}
