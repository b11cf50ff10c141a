/*
 * Shows a dialog with the given title and name, then returns a chosen date: OK copies the picker's
 * date into ChangeDate and sets DialogResult true, while Close sets it false. Callers should read
 * ChangeDate only after a true result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using IxroVo.ControlLibrary;

namespace Quabetor.Modules.BaseInfoManage.Views.TeacherInfo
{
    /// <summary>
    /// LeaveSchoolWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LeaveSchoolWindow : Window
    {
        private DateTime changeDate;

        public DateTime ChangeDate
        {
            get { return changeDate; }
            set { changeDate = value; }
        }

        public LeaveSchoolWindow(string title, string name)
        {
            InitializeComponent();
            btnClose.Click += BtnClose_Click;
            btnOK.Click += BtnOK_Click;

            this.Title = title;
            // Defaults to today; OK asks for a date while the picker is cleared.
            this.dpChangeDate.SelectedDate = DateTime.Now;
            runTeacherName.Text = name;
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // Stops here without closing when the picker was cleared, and ChangeDate keeps its
            // earlier value.
            if (!dpChangeDate.SelectedDate.HasValue)
            {
                IxroVoMessageBox.Show(this, "请选择日期！");
                return;
            }
            this.ChangeDate = dpChangeDate.SelectedDate.Value;
            // When the window was opened with ShowDialog, setting DialogResult closes it and makes
            // that call return true.
            this.DialogResult = true;
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
