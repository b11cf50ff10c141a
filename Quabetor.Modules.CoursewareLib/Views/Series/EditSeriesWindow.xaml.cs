/*
 * Dialog for creating or renaming a series. The two-argument constructor retitles it and prefills
 * the name and description for editing. OK requires a non-blank name, copies the trimmed values
 * into SeriesName and SeriesDes, and returns true. Close returns false.
 */
using System.Windows;

namespace Quabetor.Modules.CoursewareLib.Views.Series
{
    /// <summary>
    /// EditSeriesWindow.xaml 的交互逻辑
    /// </summary>
    public partial class EditSeriesWindow : Window
    {
        public string SeriesName { get; set; }
        public string SeriesDes { get; set; }

        public EditSeriesWindow()
        {
            this.InitializeComponent();

            this.btnOK.Click += BtnOK_Click;
            this.btnClose.Click += BtnClose_Click;
        }

        public EditSeriesWindow(string name,string des) : this()
        {
            this.txtTitle.Text = "修改系列";
            this.txtName.Text = name;
            this.txtNote.Text = des;
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // The text is trimmed first, so a name of only spaces is rejected too.
            if (string.IsNullOrEmpty(this.txtName.Text.Trim()))
            {
                IxroVo.ControlLibrary.IxroVoMessageBox.Show(this, "请输入系列名称");
                return;
            }

            this.SeriesName = this.txtName.Text.Trim();
            this.SeriesDes = this.txtNote.Text.Trim();
            this.DialogResult = true;
        }
    }
}
