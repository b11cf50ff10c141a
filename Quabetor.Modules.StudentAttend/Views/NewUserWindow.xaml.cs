/*
 * A dialog that shows a student name and card number and asks for a relation name and an optional
 * mobile number. When OK validates, it stores the trimmed values in PhoneNumber and RelationName
 * and closes with DialogResult true, so callers read these properties only after a true result.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.PublicLib;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Quabetor.Modules.StudentAttend.Views
{
    /// <summary>
    /// Interaction logic for NewUserWindow.xaml
    /// </summary>
    public partial class NewUserWindow : Window
    {
        public NewUserWindow()
        {
            InitializeComponent();
            this.btnOK.Click += new RoutedEventHandler(BtnOK_Click);
            this.btnClose.Click += new RoutedEventHandler(BtnClose_Click);
        }
        public NewUserWindow(string iStudentName, string iCardNo)
            : this()
        {
            this.txtStudentName.Text = iStudentName;
            this.txtCardNo.Text = iCardNo;
        }
        private string phoneNumber;

        public string PhoneNumber
        {
            get { return phoneNumber; }
            set { phoneNumber = value; }
        }
        private string relationName;

        public string RelationName
        {
            get { return relationName; }
            set { relationName = value; }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // The phone may be left blank, but if anything is entered it must pass
            // IsMobilePhoneNumber; the check runs on the untrimmed text.
            if (!string.IsNullOrWhiteSpace(this.txtPhone.Text) && !ValidateHelper.IsMobilePhoneNumber(this.txtPhone.Text))
            {
                IxroVoMessageBox.Show(this, "手机号码格式错误");
                return;
            }
            // The relation name is required; the dialog stays open until one is entered.
            if (string.IsNullOrWhiteSpace(this.txtRelationName.Text))
            {
                IxroVoMessageBox.Show(this, "请输入称呼！");
                return;
            }
            this.PhoneNumber = txtPhone.Text.Trim();
            this.RelationName = txtRelationName.Text.Trim();

            this.DialogResult = true;
        }
    }
}
