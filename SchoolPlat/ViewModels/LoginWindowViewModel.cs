/*
 * Drives a WPF login window: when the window loads, it restores the last user's name, photo and
 * (if saving is on) DES-decrypted password from an INI file. The login command checks the input
 * and plays a storyboard. When the storyboard completes, it posts the login request on a
 * background task and hands the result back to the window's dispatcher. On success it may show a
 * phone-binding, authentication or other dialog, then fills ConfigBase, writes the INI file and
 * opens the main window. Every failure plays the cancel storyboard. The window-loaded command has
 * to run before the others, because it sets loginWindow, passwordBox and iniHelper.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using IxroVo.ControlLibrary;
using SchoolPlat.Views;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.Account;
using IxroVo.CoreLibrary.CacheLib;

namespace SchoolPlat.ViewModels
{
    /// <summary>
    /// 登录界面视图模型类
    /// </summary>
    public class LoginWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Created in the window-loaded command; INI sections are named after the user, with the
        /// section "最后登录人" holding the last account that logged in.
        /// </summary>
        private IniHelper iniHelper;
        /// <summary>
        /// The window and its controls come from the loaded command's parameter through FindName.
        /// </summary>
        private LoginWindow loginWindow;
        private PasswordBox passwordBox;
        private Button btnCancel;
        /// <summary>
        /// Both storyboards are looked up from the window's resources on first use and then reused.
        /// </summary>
        private Storyboard storyboardLogin;
        private Storyboard storyboardCancelLogin;
        /// <summary>
        /// 标记键盘ctrl键是否按下
        /// </summary>
        private bool isCtrlKeyDown = false;

        /// <summary>
        /// 是否保存密码（默认为是）
        /// </summary>
        private bool annalPassword = true;
        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName
        {
            get { return userName; }
            set
            {
                // Setting the name also reloads the photo and clears the password, so the
                // window-loaded command must fill the password only after assigning this property.
                userName = value;
                RaisePropertyChanged("UserName");
                //根据用户名获取用户头像路径
                if (value != null)
                {
                    // The photo path is read from the INI section named by the new user name; a
                    // null name skips the lookup and keeps the old photo.
                    UserFace = iniHelper.ReadString(value, "TeacherPhoto", string.Empty);
                }
                if (passwordBox != null)
                {
                    // Clearing the box stops a password saved for one account from being sent with
                    // a different name.
                    passwordBox.Password = string.Empty;
                }
            }
        }
        /// <summary>
        /// 是否保存密码（默认为是）
        /// </summary>
        public bool AnnalPassword
        {
            get { return annalPassword; }
            set
            {
                annalPassword = value;
                RaisePropertyChanged("AnnalPassword");
            }
        }
        /// <summary>
        /// 用户头像
        /// </summary>
        public string UserFace
        {
            get { return userFace; }
            set
            {
                userFace = value;
                RaisePropertyChanged("UserFace");
            }
        }
        public int OperateType
        {
            get
            {
                return operateType;
            }
            set
            {
                operateType = value; 
            }
        }
        /// <summary>
        /// 登录命令
        /// </summary>
        public ICommand LoginCommand
        {
            get
            {
                // Each read of this property builds a new RelayCommand.
                return new RelayCommand(() => 
                {
                    // Holding Ctrl while triggering login sets a flag that LoginSuccess reads to
                    // show GrowingLoginWindow instead of the phone and authentication checks.
                    if(Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                    {
                        isCtrlKeyDown = true;
                    }
                    LoginOn();
                });
            }
        }
        /// <summary>
        /// 取消登录命令
        /// </summary>
        public ICommand CancelLoginCommand
        {
            get
            {
                return new RelayCommand(() => 
                {
                    // Rereads the last logged-in account from the INI file; only when the current
                    // name matches it are the cached name and photo restored and the session
                    // marked as not logged in.
                    ConfigBase.UserAccount = iniHelper.ReadString("最后登录人", "LastLoginUser", string.Empty);
                    if (userName == ConfigBase.UserAccount)
                    {
                        ConfigBase.UserName = iniHelper.ReadString(userName, "TeacherName", string.Empty);
                        ConfigBase.UserPhoto = iniHelper.ReadString(userName, "TeacherPhoto", string.Empty);
                        UserFace = ConfigBase.UserPhoto;
						ConfigBase.IsLogin = false;//标记未登录
                    }
                    // The cancel animation plays whether or not the name matched.
                    CancelLogin();
                });
            }
        }
        
        /// <summary>
        /// 登录窗口加载完毕后执行命令
        /// </summary>
        public ICommand LoginWindowLoadedCommand
        {
            get
            {
                return new RelayCommand<object>(x => 
                {
                    // The command parameter is expected to be the LoginWindow itself.
                    loginWindow = x as LoginWindow;
                    passwordBox = loginWindow.FindName("passwordBox") as PasswordBox;
                    btnCancel = loginWindow.FindName("btnCancel") as Button;

                    iniHelper = new IniHelper(ConfigBase.AppUserInfoIniFilePath);
                    string username = iniHelper.ReadString("最后登录人", "LastLoginUser", string.Empty);
                    // The default is the text of false; a stored value other than True or False
                    // makes Convert.ToBoolean throw FormatException.
                    AnnalPassword = Convert.ToBoolean(iniHelper.ReadString(username, "AnnalPassword", false.ToString()));
                    // Assigning UserName clears the password box, which is why the saved password
                    // is filled in after this line.
                    UserName = iniHelper.ReadString(username, "UserName", string.Empty);
                    //头像
                    UserFace = iniHelper.ReadString(username, "TeacherPhoto", string.Empty);
                    if (annalPassword)
                    {
                        string pwd = iniHelper.ReadString(username, "Password", string.Empty);
                        // Saved passwords are DES-encrypted in the INI file, matching the Encrypt
                        // call in LoginSuccess.
                        passwordBox.Password = DESEncryptHelper.Decrypt(pwd);
                    }
                });
            }
        }
        /// <summary>
        /// 关闭按钮命令
        /// </summary>
        public ICommand BtnCloseCommand
        {
            get
            {
                return new RelayCommand(() => 
                {
                    CloseWindow();
                });
            }
        }
        /// <summary>
        /// 忘记密码命令
        /// </summary>
        public ICommand ForgetPwdCommand
        {
            get
            {
                return new RelayCommand(() => 
                {
                    ForgetPwdWindow forgetPwdWindow = new ForgetPwdWindow();
                    forgetPwdWindow.Owner = loginWindow;
                    forgetPwdWindow.ShowDialog();
                });
            }
        }
        /// <summary>
        /// Runs when the login animation ends; the request itself goes to a thread-pool task so the
        /// window stays responsive.
        /// </summary>
        void storyboardLogin_Completed(object sender, EventArgs e)
        {
            // The password is read here on the UI thread, because a PasswordBox can only be
            // accessed from the thread that owns it.
            string password = passwordBox.Password;
            Task.Factory.StartNew(() => 
            {
                // Without SoftConfigInfo no request is sent, and the generic failure message is
                // shown.
                if (ConfigBase.SoftConfigInfo != null)
                {
                    LoginModel iModel = new LoginModel();
                    iModel.DeviceId = ComputerHelper.GetHardwareCode();
                    iModel.DeviceName = System.Net.Dns.GetHostName();
                    iModel.Ip = ComputerHelper.GetPhysicsNetworkCardIP();
                    iModel.OSName = IxroVo.CoreLibrary.PublicLib.ComputerHelper.GetOSVersion();
                    iModel.PlatId = HttpRequestBase.APPID;
                    // Only a hash is sent: MD5 of the password followed by the APPID value.
                    iModel.Pwd = MD5EncryptHelper.Encry(password + HttpRequestBase.APPID);
                    // The request uses the trimmed name, while the INI sections use userName as
                    // typed.
                    iModel.UserName = userName.Trim();

                    iModel.VersionName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
                    LoginHandler handler = new LoginHandler();
                    HttpResponseModel result = handler.PostWithSign(iModel);
                    // Results are handed to the window's dispatcher because the message box and
                    // the storyboards must run on the UI thread.
                    loginWindow.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // A ResponseStatus of 1 means the server answered; its Data is JSON for
                        // LoginResultModel, whose own status decides the outcome.
                        if (result != null && result.ResponseStatus == 1)
                        {
                            LoginResultModel resultModel = JsonHelper.ToObject<LoginResultModel>(result.Data.ToString());
                            switch (resultModel.LoginStatus)
                            {
                                case E_Login.登录成功:
                                    LoginSuccess(resultModel);
                                    break;
                                default:
                                    // Any status other than 登录成功 shows the server's message and
                                    // plays the cancel animation.
                                    IxroVoMessageBox.Show(loginWindow, resultModel.Msg);
                                    CancelLogin();
                                    break;
                            }
                        }
                        else
                        {
                            IxroVoMessageBox.Show(loginWindow, Application.Current.Resources["LoginFail"] + "！");
                            CancelLogin();
                        }
                    }));
                }
                else
                {
                    loginWindow.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        IxroVoMessageBox.Show(loginWindow, Application.Current.Resources["LoginFail"] + "！");
                        CancelLogin();
                    }));
                }
            }).ContinueWith(t =>
            {
                if (t.Exception != null)
                {
                    loginWindow.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        IxroVoMessageBox.Show(loginWindow, Application.Current.Resources["LoginFail"] + "！");
                        CancelLogin();
                    }));
                }
            }, TaskContinuationOptions.OnlyOnFaulted);
        }
        /// <summary>
        /// 登录
        /// </summary>
        private void LoginOn()
        {
            // Empty or whitespace-only names and passwords stop the login before any animation or
            // request.
            if (string.IsNullOrEmpty(userName.Trim()))
            {
                IxroVoMessageBox.Show(loginWindow, Application.Current.Resources["InputUserName"] + "！");
                return;
            }
            if (string.IsNullOrEmpty(passwordBox.Password.Trim()))
            {
                IxroVoMessageBox.Show(loginWindow, Application.Current.Resources["InputUserPwd"] + "！");
                return;
            }
            // The Completed handler is attached only on the first lookup, so repeated logins don't
            // run the request more than once.
            if (storyboardLogin == null)
            {
                storyboardLogin = loginWindow.FindResource("StoryboardLogin") as Storyboard;
                storyboardLogin.Completed += new EventHandler(storyboardLogin_Completed);
            }
            storyboardLogin.Begin();
        }
        /// <summary>
        /// 登录成功
        /// </summary>
        /// <param name="iModel"></param>
        private void LoginSuccess(LoginResultModel iModel)
        {
            // Starts as true, so a user with a bound phone and cached authentication data goes
            // straight through.
            bool isSuccess = true;
            ConfigBase.UserId = iModel.TeacherId;
            ConfigBase.UserAccount = userName;
            if (!isCtrlKeyDown)
            {
                // IsPhoneEmpty of 1 opens the phone-binding dialog; its dialog result becomes the
                // outcome.
                if (iModel.IsPhoneEmpty == 1) //未绑定手机号
                {
                    isSuccess = new BindingPhoneWindow { Owner = loginWindow }.ShowDialog().Value;
                }
                else
                {
                    // Authentication is asked for only when DataCache holds nothing for this
                    // TeacherId under the authentication directory.
                    if (!DataCache.ExsitsCacheData(ConfigBase.AuthenticationDirectory, iModel.TeacherId))
                    {
                        isSuccess = new AuthenticationWindow(iModel.PhoneNumber) { Owner = loginWindow }.ShowDialog().Value;
                    }
                }
            }
            else
            {
                isSuccess = new GrowingLoginWindow { Owner = loginWindow }.ShowDialog().Value;
            }
            // Reset here so a later login without Ctrl takes the normal path.
            isCtrlKeyDown = false;
            if (isSuccess)
            {
                ConfigBase.IsLogin = true;//标记已登录
                ConfigBase.JWTToken = iModel.Token;
                // The trimmed password is kept in plain text in ConfigBase and stored
                // DES-encrypted in the INI file.
                string password = passwordBox.Password.Trim();
                ConfigBase.UserPassword = password;
                password = DESEncryptHelper.Encrypt(password);
                iniHelper.WriteString(userName, "AnnalPassword", annalPassword.ToString());
                // Records this account as the last user, which the window-loaded and cancel
                // commands read back.
                iniHelper.WriteString("最后登录人", "LastLoginUser", userName);
                iniHelper.WriteString(userName, "UserName", userName.Trim());
                iniHelper.WriteString(userName, "UserId", ConfigBase.UserId);
                if (annalPassword)
                {
                    iniHelper.WriteString(userName, "Password", password);
                }
                else
                {
                    // With saving turned off, any earlier saved password for this user is removed.
                    iniHelper.DeleteKey(userName, "Password");
                }
                MainWindow mainWindow = new MainWindow();
                // The main window is made the application's main window and shown before the login
                // window closes, so an open window remains.
                Application.Current.MainWindow = mainWindow;
                mainWindow.Show();
                CloseWindow();
            }
            else
            {
                CancelLogin();
            }
        }
        /// <summary>
        /// 取消登录
        /// </summary>
        private void CancelLogin()
        {
            if (storyboardCancelLogin == null)
            {
                storyboardCancelLogin = loginWindow.FindResource("StoryboardCancelLogin") as Storyboard;
            }
            // Plays the reverse animation that returns the window from the logging-in state.
            storyboardCancelLogin.Begin();
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        private void CloseWindow()
        {
            loginWindow.Close();
        }


        /// <summary>
        /// Backing fields for UserName, UserFace and OperateType.
        /// </summary>
        private string userName;
        private string userFace;
        private int operateType;
    }
}
