/*
 * User control for editing a picture book that reports when it ends through its Closed event.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quabetor.Modules.ResourceCenter.Views.Drawbook
{
    /// <summary>
    /// UCEditDrawBook.xaml 的交互逻辑
    /// </summary>
    public partial class UCEditDrawbook : UserControl
    {
        public UCEditDrawbook()
        {
            InitializeComponent();
        }
        public delegate void ClosedHandler(object sender, bool isSuccess);
        public event ClosedHandler Closed;
        /// <summary>
        /// Raises Closed with this control as sender and the success flag; does nothing without
        /// subscribers.
        /// </summary>
        public void OnClosed(bool isSuccess)
        {
            if (Closed != null)
            {
                Closed(this, isSuccess);
            }
        }

    }
}
