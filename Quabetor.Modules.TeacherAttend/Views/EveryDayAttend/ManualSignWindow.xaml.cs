/*
 * Dialog for signing a teacher in by hand. It shows the name and a starting time, and on OK copies
 * the chosen time and the trimmed note into public properties, then closes with a true result.
 * Those properties are set only on the OK path.
 */
using System;
using IxroVo.ControlLibrary;
using System.Windows;

namespace Quabetor.Modules.TeacherAttend.Views.EveryDayAttend
{
    /// <summary>
    /// ManualSignWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ManualSignWindow : Window
    {
        /// <summary>
        /// 选中的日期时间
        /// </summary>
        public string SelectedTime { get; set; }
        /// <summary>
        /// 备注内容
        /// </summary>
        public string Note { get; set; }

        public ManualSignWindow(string teacherName, string time)
        {
            InitializeComponent();

            this.btnOK.Click += BtnOK_Click;
            this.btnClose.Click += BtnClose_Click;

            this.runName.Text = teacherName;
            this.ucTime.CurrentTime = time;
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window opened with ShowDialog closes it and makes
            // ShowDialog return false.
            this.DialogResult = false;
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // A null, empty or all-space time shows a prompt and returns without setting
            // DialogResult, so the dialog stays open.
            if (String.IsNullOrWhiteSpace(this.ucTime.CurrentTime))
            {
                IxroVoMessageBox.Show(this, "请选择时间");
                return;
            }

            this.SelectedTime = this.ucTime.CurrentTime;
            // Trim drops surrounding whitespace, so a note of only spaces becomes an empty string.
            this.Note = this.txtNote.Text.Trim();

            this.DialogResult = true;
        }
    }
}
