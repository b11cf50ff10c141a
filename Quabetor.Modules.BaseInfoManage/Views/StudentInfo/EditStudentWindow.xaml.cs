/*
 * Dialog for editing a student's name, sex and birthday. The constructor fills the controls from
 * the given values, and OK copies them back into StudentName, Sex and Birthday before closing with
 * DialogResult true; Close returns false.
 */
using System;
using System.Windows;
using IxroVo.ControlLibrary;

namespace Quabetor.Modules.BaseInfoManage.Views.StudentInfo
{
    /// <summary>
    /// EditStudentWindow.xaml 的交互逻辑
    /// </summary>
    public partial class EditStudentWindow : Window
    {
        #region properties
        public string StudentName { get; set; }
        public string Sex { get; set; }
        public DateTime Birthday { get; set; }
        #endregion

        #region Functions
        #region Constructed Function
        public EditStudentWindow(string name, string sex, DateTime birthday)
        {
            InitializeComponent();

            InitEvents();

            txtStudentName.Text = name;
            // Only the exact strings for male and female check a radio button. Any other value
            // leaves both buttons unchecked.
            if (sex == "男")
            { rbtnMan.IsChecked = true; }
            else if (sex == "女")
            { rbtnWoman.IsChecked = true; }

            dpBirthday.SelectedDate = birthday;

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
            if (string.IsNullOrWhiteSpace(txtStudentName.Text))
            {
                IxroVoMessageBox.Show(this, "请输入学生姓名");
                return;
            }

            StudentName = txtStudentName.Text;


            // A cleared birthday picker falls back to the current date and time rather than
            // keeping the dialog open.
            if (dpBirthday.SelectedDate.HasValue)
                Birthday = dpBirthday.SelectedDate.Value;
            else
                Birthday = DateTime.Now;

            // If neither button is checked, Sex is not assigned and keeps its previous value,
            // which is null on a new window.
            if (rbtnMan.IsChecked.Value)
                Sex = "男";
            else if (rbtnWoman.IsChecked.Value)
                Sex = "女";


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
