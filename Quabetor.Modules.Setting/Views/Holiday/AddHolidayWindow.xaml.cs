/*
 * Modal dialog that collects one holiday range: a trimmed name, start and end dates, an
 * applicable-object choice and a note. The constructor wires both buttons and sets both pickers to
 * today. The OK handler validates the input and copies the control values into the public
 * properties. The caller reads those properties only after ShowDialog returns true; on cancel they
 * keep their defaults.
 */
using IxroVo.ControlLibrary;
using Quabetor.HttpRequest.Models.Holiday;
using Quabetor.Modules.Setting.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Quabetor.Modules.Setting.Views.Holiday
{
    /// <summary>
    /// AddHolidayWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddHolidayWindow : Window
    {
        String holidayName;
        DateTime startDate;
        /// <summary>
        /// 默认构造
        /// </summary>
        public AddHolidayWindow(String year)
        {
            InitializeComponent();
            btnClose.Click += BtnClose_Click;
            btnOK.Click += BtnOK_Click;
            dpStartDate.SelectedDate = DateTime.Now;
            dpEndDate.SelectedDate = DateTime.Now;
            // The year string becomes the last date the end picker displays, e.g. "2024" gives
            // 2024-12-31; DateTime.Parse throws if the text does not form a date.
            dpEndDate.DisplayDateEnd = DateTime.Parse(String.Format("{0}-12-31", year));
        }

        /// <summary>
        /// 节假日名字
        /// </summary>
        public string HolidayName
        {
            get { return holidayName; }
            set { holidayName = value; }
        }
        /// <summary>
        /// 开始日期
        /// </summary>
        public DateTime StartDate
        {
            get { return startDate; }
            set { startDate = value; }
        }
        /// <summary>
        /// 结束日期
        /// </summary>
        public DateTime EndDate { get; set; }
        /// <summary>
        /// 适用对象
        /// </summary>
        public E_Holidays_Object ObjectType { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public String Note { get; set; }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // Trimming before the length check means a name made only of spaces is rejected.
            if (txtName.Text.Trim().Length <= 0)
            {
                IxroVoMessageBox.Show(this, "请输入节假日名称！");
                return;
            }
            if (!dpStartDate.SelectedDate.HasValue || !dpEndDate.SelectedDate.HasValue)
            {
                IxroVoMessageBox.Show(this, "请选择开始日期和结束日期！");
                return;
            }
            // Equal dates pass, so a start and end on the same day give a one-day range.
            if (dpEndDate.SelectedDate < dpStartDate.SelectedDate)
            {
                IxroVoMessageBox.Show(this, "开始日期必须小于结束日期！");
                return;
            }
            HolidayName = txtName.Text.Trim();
            StartDate = dpStartDate.SelectedDate.Value;
            EndDate = dpEndDate.SelectedDate.Value;
            // rbtnAll wins over rbtnTeacher; if neither is checked, the result falls through to
            // 仅学生.
            ObjectType = (rbtnAll.IsChecked == true ? E_Holidays_Object.全部 :
                          (rbtnTeacher.IsChecked == true ? E_Holidays_Object.仅教师 : E_Holidays_Object.仅学生));
            Note = txtNote.Text.Trim();
            // Setting DialogResult closes the window and makes ShowDialog return true, which
            // requires the window to have been opened with ShowDialog.
            this.DialogResult = true;
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
