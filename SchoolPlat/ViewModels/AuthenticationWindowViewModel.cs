/*
 * Drives a phone-verification dialog. When the window loads, it copies the phone number and builds
 * two one-second timers. The SMS button requests a code and starts a countdown; when that
 * countdown ends, the SMS button is swapped for a voice-code button with its own countdown. Each
 * send response stores the returned code id in a shared field, and the OK command posts that id
 * with the typed code. A true answer writes a cache flag for the current user and closes the
 * dialog with a true result. Both countdowns share one waitTime counter, and the loaded command
 * must run before any other command because it sets the window and both timers.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary;
using IxroVo.CoreLibrary.CacheLib;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.Account;
using SchoolPlat.Views;
using System;
using System.Timers;
using System.Windows;
using System.Windows.Input;

namespace SchoolPlat.ViewModels
{
    public class AuthenticationWindowViewModel : ViewModelBase
    {
        //倒计时
        private int waitTime = 30;
        /// <summary>
        /// Set by the loaded command; every message box, dispatcher call and DialogResult in this
        /// class goes through it.
        /// </summary>
        private AuthenticationWindow window = null;
        /// <summary>
        /// Both timers are created in the loaded command, so GetCodeCommand and GetVoiceCodeCommand
        /// rely on that command having run first.
        /// </summary>
        private Timer codeTimer = null;
        private Timer voiceCodeTimer = null;
        /// <summary>
        /// Id returned by the most recent SMS or voice send; both the voice request and the code
        /// check send it, so it stays empty until a send response has been handled.
        /// </summary>
        private string codeId = string.Empty;

        #region 属性
        private string phoneNumber = string.Empty;
        public string PhoneNumber
        {
            get { return this.phoneNumber; }
            set
            {
                this.phoneNumber = value;
                RaisePropertyChanged("PhoneNumber");
            }
        }
        /// <summary>
        /// Code as typed by the user; OkCommand sends it exactly as entered once it is not blank.
        /// </summary>
        private string userCode = string.Empty;
        public string UserCode
        {
            get { return this.userCode; }
            set
            {
                this.userCode = value;
                RaisePropertyChanged("UserCode");
            }
        }
        private string codeTitle = "获取验证码";
        public string CodeTitle
        {
            get { return this.codeTitle; }
            set
            {
                this.codeTitle = value;
                RaisePropertyChanged("CodeTitle");
            }
        }
        private string voiceCodeTitle = "获取语音验证码";
        public string VoiceCodeTitle
        {
            get { return this.voiceCodeTitle; }
            set
            {
                this.voiceCodeTitle = value;
                RaisePropertyChanged("VoiceCodeTitle");
            }
        }
        /// <summary>
        /// Only one of the two send buttons is visible at a time: the SMS one at first, and the
        /// voice one after the SMS countdown reaches zero.
        /// </summary>
        private Visibility codeVisibility = Visibility.Visible;
        public Visibility CodeVisibility
        {
            get { return this.codeVisibility; }
            set
            {
                this.codeVisibility = value;
                RaisePropertyChanged("CodeVisibility");
            }
        }
        private Visibility voiceCodeVisibility = Visibility.Collapsed;
        public Visibility VoiceCodeVisibility
        {
            get { return this.voiceCodeVisibility; }
            set
            {
                this.voiceCodeVisibility = value;
                RaisePropertyChanged("VoiceCodeVisibility");
            }
        }
        private bool isCodeEnabled = true;
        public bool IsCodeEnabled
        {
            get { return isCodeEnabled; }
            set
            {
                this.isCodeEnabled = value;
                RaisePropertyChanged("IsCodeEnabled");
            }
        }
        private bool isVoiceCodeEnabled = false;
        public bool IsVoiceCodeEnabled
        {
            get { return this.isVoiceCodeEnabled; }
            set
            {
                this.isVoiceCodeEnabled = value;
                RaisePropertyChanged("IsVoiceCodeEnabled");
            }
        }
        /// <summary>
        /// Becomes true after any send reports success; neither reset method clears it, so it stays
        /// true once set.
        /// </summary>
        private bool isOK = false;
        public bool IsOK
        {
            get { return isOK; }
            set
            {
                this.isOK = value;
                RaisePropertyChanged("IsOK");
            }
        }
        #endregion

        #region 命令
        /// <summary>
        /// Each read of the property builds a new RelayCommand; the parameter must be the
        /// AuthenticationWindow itself, because the cast throws for anything else.
        /// </summary>
        public ICommand AuthenticationWindowLoadedCommand
        {
            get
            {
                return new RelayCommand<object>((o) =>
                {
                    window = (AuthenticationWindow)o;
                    codeTimer = new Timer(1000);        //设置间隔时间为1000ms(1s) 
                    codeTimer.Elapsed += codeTimer_Elapsed;  //绑定到达时间 
                    voiceCodeTimer = new Timer(1000);   //设置间隔时间为1000ms(1s) 
                    voiceCodeTimer.Elapsed += voiceCodeTimer_Elapsed;   //绑定到达时间 
                    //手机号
                    PhoneNumber = window.TelPhoneNumber;
                });
            }
        }
        public ICommand BtnCloseCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // On a window shown as a dialog, setting DialogResult closes it, and false
                    // tells the caller that verification did not finish.
                    window.DialogResult = false;
                });
            }
        }
        public ICommand GetCodeCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The button is disabled before the request goes out, so repeated clicks
                    // cannot start the timer twice. ResetCode enables it again.
                    IsCodeEnabled = false;
                    // The countdown starts before the send, so it runs while the request is still
                    // pending.
                    codeTimer.Start();
                    SendCode();
                });
            }
        }
        public ICommand GetVoiceCodeCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Unlike the SMS path, the voice request is keyed by the code id from the
                    // previous send rather than by the phone number.
                    IsVoiceCodeEnabled = false;
                    voiceCodeTimer.Start();
                    SendVoiceCode(codeId);
                });
            }
        }
        public ICommand OkCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    try
                    {
                        // Blank or whitespace-only input is rejected before any request is made.
                        if (string.IsNullOrWhiteSpace(UserCode))
                        {
                            IxroVoMessageBox.Show(window, $"请输入验证码！");
                            return;
                        }

                        //校验验证码
                        var validCodeHandler = new ValidCodeHandler(codeId, UserCode);
                        // The response is handled through the window's dispatcher before any UI or
                        // DialogResult is touched.
                        validCodeHandler.PostWithSignAsync(null, (HttpResponseModel result) =>
                        {
                            window.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (result != null)
                                {
                                    // Only a non-null response with status 1 is acted on; Data
                                    // must then hold text that Convert.ToBoolean accepts, such as
                                    // True or False.
                                    if (result.ResponseStatus == 1)
                                    {
                                        if (Convert.ToBoolean(result.Data.ToString()))
                                        {
                                            //验证当前机器码完毕
                                            DataCache.SaveCacheData(ConfigBase.AuthenticationDirectory, ConfigBase.UserId, ConfigBase.UserId, true);
                                            window.DialogResult = true;
                                        }
                                        else
                                        {
                                            IxroVoMessageBox.Show(window, $"验证失败，请稍后重试！");
                                        }
                                    }
                                }
                            }));
                        });
                    }
                    catch (Exception ex)
                    {
                        // Catches exceptions raised while building or starting the request; the
                        // callback runs later through the dispatcher and is outside this block.
                        LogHelper.Error(ex);
                        IxroVoMessageBox.Show(window, $"验证失败，请稍后重试！");
                    }
                });
            }
        }

        #endregion

        #region 方法
        public AuthenticationWindowViewModel() : base()
        {

        }

        /// <summary>
        /// Ticks once a second during the voice countdown: it shows the remaining seconds and then
        /// decrements. Starting from 30, it shows 30s down to 1s, and on the 31st tick it finds
        /// zero and resets.
        /// </summary>
        private void voiceCodeTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (waitTime == 0)
            {
                ResetVoiceCode();
            }
            else
            {
                VoiceCodeTitle = $"{waitTime}s";
                waitTime--;
            }
        }

        /// <summary>
        /// Same countdown for the SMS button, but at zero it also hides that button and shows and
        /// enables the voice button. After one full SMS countdown, only the voice option remains.
        /// </summary>
        private void codeTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (waitTime == 0)
            {
                CodeVisibility = Visibility.Collapsed;
                VoiceCodeVisibility = Visibility.Visible;
                IsVoiceCodeEnabled = true;
                ResetCode();
            }
            else
            {
                CodeTitle = $"{waitTime}s";
                waitTime--;
            }
        }

        /// <summary>
        /// 重置验证码发送
        /// </summary>
        private void ResetCode()
        {
            // The counter is shared with the voice countdown, so restoring it here makes the next
            // countdown of either kind start again from 30.
            waitTime = 30;
            codeTimer.Stop();
            CodeTitle = "获取验证码";
            IsCodeEnabled = true;
        }

        /// <summary>
        /// 重置语音验证码发送
        /// </summary>
        private void ResetVoiceCode()
        {
            waitTime = 30;
            voiceCodeTimer.Stop();
            VoiceCodeTitle = "获取语音验证码";
            IsVoiceCodeEnabled = true;
        }

        /// <summary>
        /// 发送短信验证码
        /// </summary>
        private void SendCode()
        {
            //发送短信验证码
            var sendPhoneCodeHandler = new SendPhoneCodeHandler(phoneNumber);
            // The response carries a PhoneCodeModel as JSON text; its code id replaces the stored
            // one before the status is checked, so even a failed send updates it.
            sendPhoneCodeHandler.PostWithSignAsync(null, (HttpResponseModel result) =>
            {
                window.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // A null response or a status other than 1 only shows a message; the countdown
                    // keeps running and the button stays disabled until it reaches zero.
                    if (result != null && result.ResponseStatus == 1)
                    {
                        var codeModel = JsonHelper.ToObject<PhoneCodeModel>(result.Data.ToString());
                        codeId = codeModel.CodeId;
                        switch (codeModel.SendStatus)
                        {
                            // On success the countdown is left running, so the button cannot be
                            // pressed again until the 30 seconds pass.
                            case E_PhoneCode_Send.发送成功:
                                IsOK = true;
                                break;
                            case E_PhoneCode_Send.发送失败:
                            case E_PhoneCode_Send.手机号码有误:
                            case E_PhoneCode_Send.太频繁:
                                // Stops the countdown and restores the title and the button at
                                // once, so an immediate retry is offered.
                                ResetCode();
                                // Convert.ToString on the enum yields the member name, which is
                                // shown as the message text.
                                IxroVoMessageBox.Show(window, Convert.ToString(codeModel.SendStatus));
                                break;
                        }
                    }
                    else
                    {
                        IxroVoMessageBox.Show(window, $"发送失败！");
                    }
                }));
            });
        }

        /// <summary>
        /// 发送语音验证码
        /// </summary>
        private void SendVoiceCode(string codeId)
        {
            //发送语音验证码
            var sendPhoneCodeHandler = new SendVoicePhoneCodeHandler(codeId);
            // Same request flow as SendCode, but keyed by code id; failures reset the voice
            // countdown instead.
            sendPhoneCodeHandler.PostWithSignAsync(null, (HttpResponseModel result) =>
            {
                window.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (result != null && result.ResponseStatus == 1)
                    {
                        var codeModel = JsonHelper.ToObject<PhoneCodeModel>(result.Data.ToString());
                        // The status name is shown for every outcome, including success.
                        IxroVoMessageBox.Show(window, Convert.ToString(codeModel.SendStatus));
                        // The parameter shadows the field, so this.codeId is needed to store the
                        // new id.
                        this.codeId = codeModel.CodeId;
                        switch (codeModel.SendStatus)
                        {
                            case E_PhoneCode_Send.发送成功:
                                IsOK = true;
                                break;
                            case E_PhoneCode_Send.发送失败:
                            case E_PhoneCode_Send.手机号码有误:
                            case E_PhoneCode_Send.太频繁:
                                ResetVoiceCode();
                                break;
                        }
                    }
                    else
                    {
                        IxroVoMessageBox.Show(window, $"发送失败！");
                    }
                }));
            });
        }
        #endregion
    }
}
