/*
 * Runs a dialog for entering a target name and description. OK requires a non-empty name, stores
 * the trimmed texts in TargetName and TargetDec, and closes with DialogResult true. Close ends it
 * with false.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary;
using Quabetor.HttpRequest.Models.TeachPlan;
using Quabetor.Modules.TeachManage.ViewModels.TeachTheme;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Quabetor.Modules.TeachManage.Views.TeachPlan
{
    /// <summary>
    /// EditTargetWindow.xaml 的交互逻辑
    /// </summary>
    public partial class EditTargetWindow : Window
    {
        /// <summary>
        /// 目标名称
        /// </summary>
        public string TargetName { get; set; }

        /// <summary>
        /// 目标描述
        /// </summary>
        public string TargetDec { get; set; }

        public EditTargetWindow()
        {
            InitializeComponent();

            btnOK.Click += (sender, e) =>
            {
                if (string.IsNullOrEmpty(txtName.Text))
                {
                    IxroVoMessageBox.Show(this, "请输入目标名称！");
                    return;
                }

                TargetName = txtName.Text.Trim();
                TargetDec = txtNote.Text.Trim();
                this.DialogResult = true;
            };

            btnClose.Click += BtnCancel_Click;
        }

        /// <summary>
        /// Edit mode: the base setup runs first, then the title changes and the existing values are
        /// filled in.
        /// </summary>
        public EditTargetWindow(string name, string dec)
            : this()
        {
            Title = "修改目标";
            txtName.Text = name;
            txtNote.Text = dec;
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a modal window and reports a cancel to the caller.
            this.DialogResult = false;
        }
    }
}
