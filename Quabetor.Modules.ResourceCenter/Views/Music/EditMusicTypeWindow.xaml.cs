/*
 * Dialog for adding or editing a music type. The parameterless constructor sets up add mode. The
 * two-argument constructor reuses it, then changes the title and fills the text boxes. Confirming
 * requires a non-blank name, stores the trimmed name and description, and closes with DialogResult
 * true; cancelling closes with false.
 */
using IxroVo.ControlLibrary;
using System;
using System.Windows;

namespace Quabetor.Modules.ResourceCenter.Views.Music
{
    /// <summary>
    /// EditMusicTypeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class EditMusicTypeWindow : Window
    {
        private string musicTypeName;
        private string des;

        public string MusicTypeName
        {
            get { return musicTypeName; }
            set { musicTypeName = value; }
        }
        public string Des
        {
            get { return des; }
            set { des = value; }
        }

        public EditMusicTypeWindow()
        {
            InitializeComponent();
            Title = "新增音乐类型";
            this.btnClose.Click += BtnClose_Click;
            this.btnOK.Click += BtnOK_Click;
        }
        public EditMusicTypeWindow(string name,string des) : this()
        {
            Title = "修改音乐类型";
            this.txtName.Text = name;
            this.txtDes.Text = des;
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(this.txtName.Text))
            {
                IxroVoMessageBox.Show(this, "请输入音乐类型名称");
                return;
            }
            // The properties are assigned only here, so callers should read them only after
            // ShowDialog returns true.
            MusicTypeName = this.txtName.Text.Trim();
            Des = this.txtDes.Text.Trim();
            this.DialogResult = true;
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

    }
}
