/*
 * Dialog that only shows the message handed in by the caller and closes with DialogResult false
 * from its close button.
 */
using System.Windows;
using System.Windows.Controls;
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.PublicLib;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;

namespace Quabetor.Modules.BaseInfoManage.Views.TeacherInfo
{
    /// <summary>
    /// SamePhoneWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SamePhoneWindow : Window
    {
        public SamePhoneWindow(string msg)
        {
            InitializeComponent();
            btnClose.Click += BtnClose_Click;
            txtMsg.Text = msg;
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
