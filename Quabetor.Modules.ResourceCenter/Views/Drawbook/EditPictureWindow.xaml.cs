/*
 * Code-behind for a WPF window that builds its XAML content, then hands itself to a helper that
 * adjusts its full-screen behavior.
 */
using IxroVo.CoreLibrary.PublicLib;
using System.Windows;

namespace Quabetor.Modules.ResourceCenter.Views.Drawbook
{
    /// <summary>
    /// EditPictureWindow.xaml 的交互逻辑
    /// </summary>
    public partial class EditPictureWindow : Window
    {
        public EditPictureWindow()
        {
            InitializeComponent();
            FullScreenHelper.RepairWpfWindowFullScreenBehavior(this);
        }

    }
}
