/*
 * Login window whose code only builds its XAML content.
 */
using System.Windows;
using System.Windows.Controls;

namespace SchoolPlat.Views
{
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoginWindow : Window
    {
        public LoginWindow()
        {
            InitializeComponent();
        }
    }
}
