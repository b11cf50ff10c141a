/*
 * Modal dialog that collects one dated entry: a trimmed name, a single date, an applicable-object
 * choice and a note. The constructor wires the buttons and sets the picker to today. The OK
 * handler checks the name and the date before copying the values into the public properties. The
 * caller reads those properties after ShowDialog returns true.
 */
using IxroVo.ControlLibrary;
using Quabetor.HttpRequest.Models.Holiday;
using Quabetor.Modules.Setting.ViewModels;
using System;
using System.Windows;

namespace Quabetor.Modules.Setting.Views.Holiday
{
    /// <summary>
    /// AddWorkDayWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddWorkDayWindow : Window
    {
        String holidayName;
        /// <summary>
        /// 默认构造
        /// </summary>
        public AddWorkDayWindow(String year)
        {
            InitializeComponent();
            btnClose.Click += BtnClose_Click;
            btnOK.Click += BtnOK_Click;
            dpDate.SelectedDate = DateTime.Now;
            // Caps the picker's displayed dates at December 31 of the given year, e.g. "2024"
            // gives 2024-12-31; a year that does not parse makes the constructor throw.
            dpDate.DisplayDateEnd = DateTime.Parse(String.Format("{0}-12-31", year));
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
        /// 完整日期
        /// </summary>
        public DateTime FullDate { get; set; }
        /// <summary>
        /// 是否工作日
        /// </summary>
        public bool IsWork { get; set; }
        /// <summary>
        /// 适用对象
        /// </summary>
        public E_Holidays_Object ObjectType { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public String Note { get; set; }

        /// <summary>
        /// The name and the presence of a date are checked; a single date has no range to order.
        /// </summary>
        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // Trimming first means a name of only spaces is rejected.
            if (txtName.Text.Trim().Length <= 0)
            {
                IxroVoMessageBox.Show(this, "请输入工作日名称！");
                return;
            }
            if (!dpDate.SelectedDate.HasValue)
            {
                IxroVoMessageBox.Show(this, "请选择日期！");
                return;
            }
            HolidayName = txtName.Text.Trim();
            FullDate = dpDate.SelectedDate.Value;
            // Same precedence as the holiday dialog: rbtnAll, then rbtnTeacher, otherwise 仅学生.
            ObjectType = (rbtnAll.IsChecked == true ? E_Holidays_Object.全部 :
                          (rbtnTeacher.IsChecked == true ? E_Holidays_Object.仅教师 : E_Holidays_Object.仅学生));
            Note = txtNote.Text.Trim();
            this.DialogResult = true;
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            // A false result closes the dialog without assigning any of the properties.
            this.DialogResult = false;
        }
    }
}
