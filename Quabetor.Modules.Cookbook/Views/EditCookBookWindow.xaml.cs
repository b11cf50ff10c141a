/*
 * Shows the cookbook-editing control in a window and passes the caller's cookbook list, selected
 * model and title into that control's view model; the close button only closes the window.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.PublicLib;
using Quabetor.Modules.Cookbook.Models;
using Quabetor.Modules.Cookbook.ViewModels;
using Quabetor.Modules.Cookbook.Views;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Quabetor.Modules.Cookbook.Views
{
    /// <summary>
    /// EditCookBookWindow.xaml 的交互逻辑
    /// </summary>
    public partial class EditCookBookWindow : Window
    {
        public EditCookBookWindow(List<CookbookModel> list, CookbookModel model,string title)
        {
            InitializeComponent();
            //修复WPF窗口全屏时遮盖任务栏的问题
            FullScreenHelper.RepairWpfWindowFullScreenBehavior(this);
            this.btnClose.Click += BtnClose_Click;
            // The view model is read from the embedded control's DataContext, so this has to come
            // after InitializeComponent builds that control; if the DataContext is any other type,
            // this is null and the next line throws.
            UCEditCookbookViewModel viewModel = this.ucEditCookbook.DataContext as UCEditCookbookViewModel;
            viewModel.CookbookList = list;
            viewModel.SelectedCookbookModel = model;
            viewModel.CookbookTitle = title;
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
