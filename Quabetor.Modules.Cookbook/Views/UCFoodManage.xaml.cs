/*
 * Code-behind for the food management control; its constructor only builds the content declared in
 * the markup and wires up nothing else.
 */
using IxroVo.CoreLibrary.PublicLib;
using Quabetor.Modules.Cookbook.Models;
using Quabetor.Modules.Cookbook.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Quabetor.Modules.Cookbook.Views
{
    /// <summary>
    /// UCFoodManage.xaml 的交互逻辑
    /// </summary>
    public partial class UCFoodManage : UserControl
    {
        public UCFoodManage()
        {
            InitializeComponent();
        }
    }
}
