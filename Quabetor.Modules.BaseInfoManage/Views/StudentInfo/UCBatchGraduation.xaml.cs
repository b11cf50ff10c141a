/*
 * Lists the given students in a control with a date picker preset to now; OK copies the picked
 * date into ChangeDate and then raises Closed, so whoever hosts the control reads ChangeDate in
 * its handler and closes it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Quabetor.HttpRequest.Models.StudentInfo;

namespace Quabetor.Modules.BaseInfoManage.Views.StudentInfo
{
    /// <summary>
    /// UCBatchGraduation.xaml 的交互逻辑
    /// </summary>
    public partial class UCBatchGraduation : UserControl
    {
        /// <summary>
        /// 选择的日期
        /// </summary>
        public DateTime ChangeDate { get; set; }

        public UCBatchGraduation(List<StudentListModel> studentList)
        {
            InitializeComponent();

            listStudent.ItemsSource = studentList;
            dpChangeDate.SelectedDate = DateTime.Now;
            btnOK.Click += BtnOK_Click;
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // A cleared picker gives null, so the current time is used; ChangeDate must be set
            // before OnClosed or handlers would read the old value.
            ChangeDate = dpChangeDate.SelectedDate ?? DateTime.Now;
            OnClosed();
        }

        public event ClosedHandler Closed;
        public delegate void ClosedHandler(object sender);
        public void OnClosed()
        {
            if (Closed != null)
                Closed(this);
        }
    }
}
