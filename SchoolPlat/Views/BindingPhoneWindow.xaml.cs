/*
 * A window with no logic beyond loading its XAML.
 */
using System.Windows;

namespace SchoolPlat.Views
{
    /// <summary>
    /// BindingPhoneWindow.xaml 的交互逻辑
    /// </summary>
    public partial class BindingPhoneWindow : Window
    {
        public BindingPhoneWindow()
        {
            InitializeComponent();
        }
    }
}
