/*
 * Dialog that collects a new password after checking the old one locally. The constructor wires
 * the two buttons and gives each of the three password boxes a hint text that is visible only
 * while the box is empty or whitespace. OK runs its checks in a fixed order, stops at the first
 * failure with a message from the application resources plus "！", and on success stores the new
 * password in Password and sets DialogResult to true. Close sets DialogResult to false.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary;
using IxroVo.CoreLibrary.CoreBase;
using System;
using System.Windows;

namespace Quabetor.Modules.Setting.Views
{
    /// <summary>
    /// 修改密码窗体
    /// </summary>
    public partial class UpdatePasswordWindow : Window
    {
        #region 公开属性
        /// <summary>
        /// 新密码
        /// </summary>
        public string Password { get; set; }
        #endregion
        #region 公开方法
        public UpdatePasswordWindow()
        {
            InitializeComponent();
            btnClose.Click += BtnClose_Click;

            btnOK.Click += BtnOK_Click;
            //新密码
            pBoxPwd.PasswordChanged += (object sender, RoutedEventArgs e) => {
                // A WPF PasswordBox has no placeholder, so txtPwd acts as one and is shown for
                // input such as "   " as well as for an empty box.
                if (string.IsNullOrWhiteSpace(pBoxPwd.Password))
                {
                    txtPwd.Visibility = Visibility.Visible;
                }
                else
                {
                    txtPwd.Visibility = Visibility.Collapsed;
                }
            };
            //原始密码
            pBoxOldPwd.PasswordChanged += (object sender, RoutedEventArgs e) => {
                if (string.IsNullOrWhiteSpace(pBoxOldPwd.Password))
                {
                    txtOldPwd.Visibility = Visibility.Visible;
                }
                else
                {
                    txtOldPwd.Visibility = Visibility.Collapsed;
                }
            };
            //确认密码
            pBoxSecondPwd.PasswordChanged += (object sender, RoutedEventArgs e) => {
                if (string.IsNullOrWhiteSpace(pBoxSecondPwd.Password))
                {
                    txtSecondPwd.Visibility = Visibility.Visible;
                }
                else
                {
                    txtSecondPwd.Visibility = Visibility.Collapsed;
                }
            };
        }
        #endregion
        #region 页面事件
        /// <summary>
        /// 提交按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            //原始密码
            if(pBoxOldPwd.Password.Trim().Length<=0)
            {
                // Length checks use the trimmed text, so "  12345 " counts as 5 characters and
                // fails the 6-character minimum below.
                IxroVoMessageBox.Show(this, Application.Current.Resources["PleaseInputOldPwd"].ToString()+"！");
                return;
            }

            //原始密码
            if (pBoxOldPwd.Password.Trim().Length < 6)
            {
                IxroVoMessageBox.Show(this, Application.Current.Resources["OldPwdLimit"].ToString() + "！");
                return;
            }
            //判断原始密码是否正确
            if(pBoxOldPwd.Password.Trim()!= ConfigBase.UserPassword)
            {
                // The old password is compared with ConfigBase.UserPassword in memory, not through
                // a request; because this runs after the length checks, a short entry reports the
                // length rule first.
                IxroVoMessageBox.Show(this, Application.Current.Resources["OldPwdError"].ToString() + "！");
                return;
            }
            //新密码
            if (pBoxPwd.Password.Trim().Length <= 0)
            {
                IxroVoMessageBox.Show(this, Application.Current.Resources["PleaseInputNewPwd"].ToString() + "！");
                return;
            }

            //新密码
            if (pBoxPwd.Password.Trim().Length < 6)
            {
                IxroVoMessageBox.Show(this, Application.Current.Resources["NewPwdLimit"].ToString() + "！");
                return;
            }
            //确认密码
            if (pBoxSecondPwd.Password.Trim().Length <= 0)
            {
                IxroVoMessageBox.Show(this, Application.Current.Resources["PleaseInputNewPwdAgain"].ToString() + "！");
                return;
            }

            //确认密码
            if (pBoxSecondPwd.Password.Trim().Length < 6)
            {
                // The confirmation reuses the NewPwdLimit message, so both new-password boxes
                // report the same minimum.
                IxroVoMessageBox.Show(this, Application.Current.Resources["NewPwdLimit"].ToString() + "！");
                return;
            }
            //判断两次填写的新密码是否正确
            if (pBoxPwd.Password.Trim()!= pBoxSecondPwd.Password.Trim())
            {
                // Trimmed values are compared, so "abc123" and "abc123 " pass as equal, while
                // Password below keeps the untrimmed text of the new-password box.
                IxroVoMessageBox.Show(this, Application.Current.Resources["PwdDifference"].ToString() + "！");
                return;
            }

            //设置密码
            Password = pBoxPwd.Password;
            //设置返回值为true
            DialogResult = true;
        }

        /// <summary>
        /// 关闭按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            //设置返回值为false
            DialogResult = false;
        }
        #endregion
    }
}
