/*
 * Modal dialog that asks for one line of text, rejects a blank entry and hands the text back
 * trimmed through InputContent when ShowDialog returns true.
 */
using IxroVo.ControlLibrary;
using Quabetor.Modules.Setting.ViewModels;
using System;
using System.Windows;

namespace Quabetor.Modules.Setting.Views.Role
{
    /// <summary>
    /// AddRoleWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddRoleWindow : Window
    {
        String content;
        /// <summary>
        /// 用户输入的内容
        /// </summary>
        public string InputContent
        {
            get { return content; }
            set { content = value; }
        }
        /// <summary>
        /// 默认构造
        /// </summary>
        public AddRoleWindow()
        {
            InitializeComponent();
            btnOK.Click += BtnOK_Click;
            btnClose.Click += BtnClose_Click;
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            //验证输入
            if (string.IsNullOrWhiteSpace(txtName.Text))
            {
                // The prompt is built from the txtKey label's current text, so the same dialog can
                // ask for whatever that label names.
                IxroVoMessageBox.Show(this, String.Format("请输入{0}！", txtKey.Text));
                return;
            }
            // The check above uses the raw text but the stored value is trimmed, so surrounding
            // spaces never reach the caller.
            InputContent = txtName.Text.Trim();
            this.DialogResult = true;
        }
    }
}
