/*
 * Dialog that asks for a leave type name and a public flag. It reports its outcome through
 * DialogResult, so ShowDialog returns true only after a non-empty trimmed name is accepted.
 */
using IxroVo.ControlLibrary;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Quabetor.Modules.TeacherAttend.Views.AttendSetting
{
    /// <summary>
    /// AddLeaveTypeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddLeaveTypeWindow : Window
    {
        public AddLeaveTypeWindow()
        {
            InitializeComponent();

            // The handlers are attached after InitializeComponent because the named buttons exist
            // only once the XAML has loaded.
            btnClose.Click += BtnClose_Click;
            btnOK.Click += BtnOK_Click;
        }

        public string LeaveType { get; set; }

        /// <summary>
        /// Holds 1 when the checkbox is checked and 0 otherwise, including the indeterminate null
        /// state.
        /// </summary>
        public int IsPublic { get; set; }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // A name such as "  " trims to empty, so it is rejected and the window stays open with
            // LeaveType unchanged.
            if(string.IsNullOrEmpty(txtName.Text.Trim()))
            {
                IxroVoMessageBox.Show(this, "请输入请假类型");
                return;
            }

            LeaveType = txtName.Text.Trim();
            IsPublic = cbPublic.IsChecked == true ? 1 : 0;

            this.DialogResult = true;
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
