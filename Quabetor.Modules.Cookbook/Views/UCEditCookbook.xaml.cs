/*
 * Code-behind for the cookbook editing control; the constructor only builds the markup-defined
 * content, so this class sets up no handlers, messages or view model data itself.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.PublicLib;
using GalaSoft.MvvmLight.Messaging;
using Quabetor.Modules.Cookbook.Models;
using Quabetor.Modules.Cookbook.ViewModels;
using Quabetor.Modules.Cookbook.Views;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Quabetor.Modules.Cookbook.Views
{
    /// <summary>
    /// UCEditCookbook.xaml 的交互逻辑
    /// </summary>
    public partial class UCEditCookbook : UserControl
    {
        public UCEditCookbook()
        {
            InitializeComponent();
           
        }   
    }
}
