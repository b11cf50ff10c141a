/*
 * Code-behind for the cookbook management control; the constructor only builds the content defined
 * in the markup and adds no handlers or data of its own.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.PublicLib;
using Quabetor.Modules.Cookbook.Models;
using Quabetor.Modules.Cookbook.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Quabetor.Modules.Cookbook.Views
{
    /// <summary>
    /// UCCookbookManage.xaml 的交互逻辑
    /// </summary>
    public partial class UCCookbookManage : UserControl
    {
        public UCCookbookManage()
        {
            InitializeComponent();
        }
    }
}
