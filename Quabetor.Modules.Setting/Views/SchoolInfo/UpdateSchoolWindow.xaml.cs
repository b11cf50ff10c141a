/*
 * Window for updating school information whose code-behind only loads its XAML; no handlers are
 * wired and no dialog result is set here.
 */
using IxroVo.ControlLibrary;
using Quabetor.Modules.Setting.ViewModels;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;

namespace Quabetor.Modules.Setting.Views.SchoolInfo
{
    /// <summary>
    /// UpdateSchoolWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateSchoolWindow : Window
    {
        /// <summary>
        /// 默认构造
        /// </summary>
        public UpdateSchoolWindow()
        {
            InitializeComponent();
        }
    }
}
