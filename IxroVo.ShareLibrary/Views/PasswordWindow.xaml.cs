/*
 * A modal dialog that checks a typed password against ConfigBase.UserPassword. It closes with a
 * true result only when they match. A wrong password shows a message and leaves the dialog open
 * for another try. Close always returns false.
 */
using IxroVo.CoreLibrary.CoreBase;
using System;
using System.Windows;
using System.Windows.Controls;
using IxroVo.ControlLibrary;

namespace IxroVo.ShareLibrary.Views
{
    /// <summary>
    /// Interaction logic for PasswordWindow.xaml
    /// </summary>
    public partial class PasswordWindow : System.Windows.Window
    {
        #region Constructor

        public PasswordWindow()
            : base()
        {
            InitializeComponent();
            this.btnOK.Click += new RoutedEventHandler(BtnOK_Click);
            this.btnClose.Click += new RoutedEventHandler(BtnClose_Click);
        }
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // The typed value is trimmed before comparing, so spaces around the password are
            // ignored. The comparison is an ordinal, case-sensitive string equality.
            if (this.txtPassword.Password.Trim() == ConfigBase.UserPassword)
            {
                DialogResult = true;
            }
            else
            {
                // DialogResult is not set here, so the window stays open.
                IxroVoMessageBox.Show(this, "密码不正确！");
            }
        }
        #endregion

       
    }
}
