/*
 * Dialog that asks for a department name next to a preset order number. The caller reads
 * DepartmentName once ShowDialog returns true. The name-taking constructor reuses the order-only
 * one, then retitles the window and pre-fills the name for editing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using IxroVo.ControlLibrary;

namespace Quabetor.Modules.BaseInfoManage.Views.TeacherInfo
{
    /// <summary>
    /// AddDepartmentWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddDepartmentWindow : Window
    {
        private string departmentName;

        public string DepartmentName
        {
            get { return departmentName; }
            set { departmentName = value; }
        }

        /// <summary>
        /// The order is only shown as text. Nothing reads txtOrderNum back.
        /// </summary>
        public AddDepartmentWindow(int order)
        {
            InitializeComponent();
            btnClose.Click += BtnClose_Click;
            btnOK.Click += BtnOK_Click;
            txtOrderNum.Text = order.ToString();
        }
        /// <summary>
        /// Chaining to the order constructor makes InitializeComponent and the button wiring run
        /// before txtName is touched.
        /// </summary>
        public AddDepartmentWindow(string name, int order):this(order)
        {
            this.Title = "修改部门";
            this.txtName.Text = name;
        }
        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // Blank or whitespace-only input keeps the dialog open. Otherwise the name is stored
            // trimmed, so "  Math " becomes "Math".
            if (string.IsNullOrWhiteSpace(txtName.Text))
            {
                IxroVoMessageBox.Show(this, "请输入部门名称");
                return;
            }
            DepartmentName = this.txtName.Text.Trim();
            this.DialogResult = true;
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
