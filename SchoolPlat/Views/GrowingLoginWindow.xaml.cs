/*
 * Signs the user in to the growing admin. It first checks that an account and a password were
 * entered, then sends the trimmed account and the DES-encrypted password in a signed asynchronous
 * post. A successful login closes the dialog with a true result. The response callback is posted
 * to the Dispatcher before it touches DialogResult or shows messages. Close sets DialogResult to
 * false, which ends the dialog.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.PublicLib;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.Account;
using System;
using System.Windows;
using System.Windows.Controls;

namespace SchoolPlat.Views
{
    /// <summary>
    /// GrowingLoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class GrowingLoginWindow : Window
    {
        public GrowingLoginWindow()
        {
            InitializeComponent();
            this.btnClose.Click += btnClose_Click;
            this.btnLogin.Click += btnLogin_Click;
        }
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(this.txtUserName.Text.Trim()))
                {
                    IxroVoMessageBox.Show(this, "请输入账号！");
                    return;
                }
                // Unlike the account, the password is passed on untrimmed; only an empty or
                // all-whitespace password is refused.
                if (string.IsNullOrWhiteSpace(this.passwordBox.Password))
                {

                    IxroVoMessageBox.Show(this, "请输入密码！");
                    return;
                }
                // The try block only covers building and starting the request; exceptions thrown
                // later inside the callback are not caught by the catch below.
                new LoginGrowingAdminHandler(this.txtUserName.Text.Trim(), DESEncryptHelper.Encrypt(this.passwordBox.Password)).PostWithSignAsync(null, (result) =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // A null result or any ResponseStatus other than 1 falls through to the
                        // generic login error. Otherwise Data is read as JSON into
                        // GrowingLoginResultModel.
                        if (result != null && result.ResponseStatus == 1)
                        {
                            var model = JsonHelper.ToObject<GrowingLoginResultModel>(result.Data.ToString());
                            switch (model.LoginStatus)
                            {
                                // An unknown user gets no message and the window stays open.
                                case E_GrowingLogin.用户名不存在://该用户非学校成员
                                    break;
                                case E_GrowingLogin.登录成功:
                                    this.DialogResult = true;
                                    break;
                                case E_GrowingLogin.未开通成长://未开通成长
                                case E_GrowingLogin.帐户被停用://帐户被停用
                                    // The message shown is the enum member's own name.
                                    IxroVoMessageBox.Show(this, model.LoginStatus.ToString());
                                    break;
                                default:
                                    break;
                            }
                            // This return keeps the generic error below from showing once a status
                            // has been handled.
                            return;
                        }
                        IxroVoMessageBox.Show(this, Application.Current.Resources["LoginInfoError"].ToString() + "！");
                    }));
                });
            }
            catch (Exception ex)
            {
                // Logs the exception and shows a generic failure message from the application
                // resources.
                LogHelper.Error(ex);
                IxroVoMessageBox.Show(this, Application.Current.Resources["LoginFail"].ToString() + "！");
            }
        }
    }
}
