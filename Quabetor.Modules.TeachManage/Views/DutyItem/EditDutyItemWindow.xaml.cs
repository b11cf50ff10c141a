/*
 * Runs a modal dialog that collects a duty item's name, note and applicable grades, checks them on
 * OK, and hands the results to the caller through public properties once DialogResult is true. The
 * grade choices come from the view model's GradeList, which must already be the DataContext when
 * the constructor runs.
 */
using IxroVo.ControlLibrary;
using IxroVo.ShareLibrary;
using Quabetor.HttpRequest.Models;
using Quabetor.Modules.TeachManage.ViewModels.DutyItem;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Quabetor.Modules.TeachManage.Views.DutyItem
{
    /// <summary>
    /// EditDutyItemWindow.xaml 的交互逻辑
    /// </summary>
    public partial class EditDutyItemWindow
    {
        private EditDutyItemViewModel vm;

        public string DutyName { get; set; }
        public string GradeNames { get; set; }
        public string GradeLevels { get; set; }
        public string Intro { get; set; }

        public EditDutyItemWindow()
        {
            InitializeComponent();
            btnClose.Click += BtnClose_Click;
            btnOK.Click += BtnOK_Click;
            // The direct cast throws if DataContext is some other type and gives null if it is
            // unset; BtnOK_Click reads vm.GradeList, so the view model must be in place here.
            vm = (EditDutyItemViewModel)this.DataContext;
        }
        /// <summary>
        /// Edit mode chains to the parameterless constructor first, so the controls exist before
        /// they are prefilled, then retitles the dialog.
        /// </summary>
        public EditDutyItemWindow(string dutyName, string gradeLevels, string intro)
            : this()
        {
            txtName.Text = dutyName;
            txtNote.Text = intro;
            this.GradeLevels = gradeLevels;
            this.Title = "修改值日项";
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            if (txtName.Text.Trim().Length <= 0)
            {
                IxroVoMessageBox.Show(this, "请输入值日项！");
                return;
            }
            if (vm.GradeList.Count(p => p.IsSelected && !string.IsNullOrEmpty(p.Id)) == 0)
            {
                IxroVoMessageBox.Show(this, "请选择适用年级！");
                return;
            }
            this.DutyName = txtName.Text.Trim();
            this.Intro = txtNote.Text.Trim();
            // Only entries that are selected and have a non-empty Id count, the same filter the
            // check above used; two such entries tagged 1 and 3 give "1,3". GradeNames below joins
            // the same entries in the same order, so both lists line up by position.
            this.GradeLevels = string.Join(",", vm.GradeList.Where(p => p.IsSelected && !string.IsNullOrEmpty(p.Id)).Select(p => p.Tag));
            this.GradeNames = string.Join(",", vm.GradeList.Where(p => p.IsSelected && !string.IsNullOrEmpty(p.Id)).Select(p => p.DicName));
            // Setting DialogResult closes a window opened with ShowDialog and makes ShowDialog
            // return this value.
            this.DialogResult = true;
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
