/*
 * Runs a modal dialog for a field name and an optional note. On OK the trimmed text is copied into
 * FieldName and Intro and the dialog closes with true; Close returns false and leaves both
 * properties unchanged.
 */
using IxroVo.ControlLibrary;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Quabetor.Modules.TeachManage.Views.TeachAppraise
{
    /// <summary>
    /// AddFieldWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddFieldWindow
    {
        private string fieldName;

        public string FieldName
        {
            get { return fieldName; }
            set { fieldName = value; }
        }

        private string intro;

        public string Intro
        {
            get { return intro; }
            set { intro = value; }
        }

        public AddFieldWindow()
        {
            InitializeComponent();
            btnClose.Click += BtnClose_Click;
            btnOK.Click += BtnOK_Click;
        }
        /// <summary>
        /// Prefills both boxes for editing; the caller still reads the result from the properties,
        /// which stay null until OK succeeds.
        /// </summary>
        public AddFieldWindow(string name, string note)
            : this()
        {
            txtName.Text = name;
            txtNote.Text = note;
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // A name made only of whitespace is rejected; the note may be empty.
            if (txtName.Text.Trim().Length <= 0)
            {
                IxroVoMessageBox.Show(this, "请输入领域名称！");
                return;
            }
            this.FieldName = txtName.Text.Trim();
            this.Intro = txtNote.Text.Trim();
            this.DialogResult = true;
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
