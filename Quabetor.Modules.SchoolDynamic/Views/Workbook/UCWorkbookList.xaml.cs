/*
 * Workbook list control whose only code is the OpenSubWindow event: OnOpenSubWindow hands a sender
 * and a title to the subscribers and does nothing when there are none.
 */
using System.Windows.Controls;

namespace Quabetor.Modules.SchoolDynamic.Views.Workbook
{
    /// <summary>
    /// UCWorkbookList.xaml 的交互逻辑
    /// </summary>
    public partial class UCWorkbookList : UserControl
    {
        public UCWorkbookList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 打开二级界面（统计列表）
        /// </summary>
        public delegate void OpenSubWindowHandler(object sender, string title);
        public event OpenSubWindowHandler OpenSubWindow;

        public void OnOpenSubWindow(object sender, string title)
        {
            // Raising with no subscribers would throw a NullReferenceException, hence the check.
            if (OpenSubWindow != null)
            {
                OpenSubWindow(sender, title);
            }
        }
    }
}
