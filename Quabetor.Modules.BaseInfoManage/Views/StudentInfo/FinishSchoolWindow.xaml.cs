/*
 * Dialog that asks for the date of a student status change. The caller supplies the window title
 * and the student name, and the date picker starts at today. OK publishes the chosen date in
 * ChangeDate and closes with DialogResult true, while Close returns false; no other input is
 * collected.
 */
using System;
using System.Windows;
using IxroVo.ControlLibrary;

namespace Quabetor.Modules.BaseInfoManage.Views.StudentInfo
{
    /// <summary>
    /// FinishSchoolWindow.xaml 的交互逻辑
    /// </summary>
    public partial class FinishSchoolWindow : Window
    {

        #region Properties
     
        /// <summary>
        /// 选择的日期
        /// </summary>
        public DateTime ChangeDate { get; set; }
        #endregion

        #region Functions
        #region Constructed Function
        public FinishSchoolWindow(string title, string studentName)
        {
            InitializeComponent();

            InitEvents();

            // The title is set from the argument after InitializeComponent, replacing any title
            // given in the XAML.
            this.Title = title;
            dpChangeDate.SelectedDate = DateTime.Now;
            runStudentName.Text = studentName;

        }
        #endregion

        #region Event Functions


        #endregion

        #region Common Functions
        /// <summary>
        /// 绑定事件触发
        /// </summary>
        private void InitEvents()
        {
            this.btnClose.Click += BtnClose_Click;
            btnOK.Click += BtnOK_Click;

        }
        #endregion

        #region Button Click Event

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {

            // SelectedDate is null if the user cleared the date picker, so ask for a date first.
            if (!dpChangeDate.SelectedDate.HasValue)
            {
                IxroVoMessageBox.Show(this, "请选择日期！");
                return;
            }
            ChangeDate = dpChangeDate.SelectedDate.Value;

            // DialogResult is set only after ChangeDate, so a caller that sees true finds the date
            // filled in.
            DialogResult = true;
        }
        #endregion

        #region Selection Changed

        #endregion
        #region private Functions
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        #endregion
        #endregion
    }
}
