using System;
using System.Windows;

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
        /// <summary>
        /// The caller supplies the window title, so the same dialog can serve different leaving
        /// actions.
        /// </summary>
        public FinishSchoolWindow(string title, string studentName)
        {
            InitializeComponent();

            InitEvents();

            this.Title = title;
            // Defaults the leaving date to today.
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

            // This cast throws if the user cleared the date picker, because SelectedDate is then
            // null.
            ChangeDate = (DateTime)dpChangeDate.SelectedDate;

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
