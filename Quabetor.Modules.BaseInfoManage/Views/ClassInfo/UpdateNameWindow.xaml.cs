/*
 * Modal rename dialog. The constructor fills the label and the text box. OK rejects blank text
 * unless allowEmpty is set, stores the trimmed text in InputContent and sets DialogResult to true.
 * Close sets it to false. Callers read InputContent only after ShowDialog returns true.
 */
using System.Windows;
using IxroVo.ControlLibrary;

namespace Quabetor.Modules.BaseInfoManage.Views.ClassInfo
{
    /// <summary>
    /// UpdateNameWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateNameWindow : Window
    {
        /// <summary>
        /// 输入的内容
        /// </summary>
        public string InputContent { get; set; }

        private bool allowEmpty;

        public UpdateNameWindow(string title, string content, bool allowEmpty)
        {
            InitializeComponent();
            btnClose.Click += BtnClose_Click;
            btnOK.Click += BtnOK_Click;

            this.allowEmpty = allowEmpty;
            this.Title = "修改" + title;
            txtTitle.Text = title;
            txtContent.Text = content;
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            if (!allowEmpty && string.IsNullOrWhiteSpace(txtContent.Text))
            {
                IxroVoMessageBox.Show(this, "请输入" + txtTitle.Text);
                return;
            }
            // Text is trimmed, so whitespace-only input accepted under allowEmpty is stored as "".
            InputContent = txtContent.Text.Trim();
            // Setting DialogResult closes the window, and is valid only when it was opened with
            // ShowDialog.
            this.DialogResult = true;
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
