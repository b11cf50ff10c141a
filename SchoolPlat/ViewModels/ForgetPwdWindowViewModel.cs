/*
 * Drives a two-step password-reset dialog. Step one checks that the phone number belongs to a
 * user, sends an SMS code with a 30-second countdown that then swaps in a voice-code button, and
 * has the server validate the typed code before calling window.Next. Step two reads the new
 * password from two password boxes and posts it with the code, the codeId and the user id found in
 * step one. The Loaded command stores the window, creates both timers and wires the password
 * placeholders, so it must run first. Errors appear as Step1ErrorInfo or Step2ErrorInfo text,
 * except the voice send's status, which shows in a message box.
 */
using IxroVo.CoreLibrary.CacheLib;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using IxroVo.ControlLibrary;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using SchoolPlat.Views;
using System;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using Quabetor.HttpRequest.Models.Account;

namespace SchoolPlat.ViewModels
{
    public class ForgetPwdWindowViewModel : ViewModelBase
    {
        private ForgetPwdWindow window;
        /// <summary>
        /// Seconds left in the running countdown; both timer handlers share and decrement this one
        /// field, and each reset method sets it back to 30.
        /// </summary>
        private int waitTime = 30;
        /// <summary>
        /// Last server code id, replaced by every send response; the voice send, the validation and
        /// the password reset all send it back.
        /// </summary>
        private string codeId = string.Empty;
        /// <summary>
        /// Filled from the phone lookup's Data in GetCodeCommand and sent as UserId in the reset,
        /// so OkCommand depends on that lookup having succeeded.
        /// </summary>
        private string teacherId = string.Empty;
        private Timer codeTimer;
        private Timer voiceCodeTimer;
        private string phoneNumber = string.Empty;
        public string PhoneNumber
        {
            get { return phoneNumber; }
            set { phoneNumber = value; RaisePropertyChanged("PhoneNumber"); }
        }
        private string userCode = string.Empty;
        public string UserCode
        {
            get { return userCode; }
            set { userCode = value; RaisePropertyChanged("UserCode"); }
        }
        private string codeTitle = "获取验证码";
        public string CodeTitle
        {
            get { return codeTitle; }
            set { codeTitle = value; RaisePropertyChanged("CodeTitle"); }
        }
        private string voiceCodeTitle = "获取语音验证码";
        public string VoiceCodeTitle
        {
            get { return voiceCodeTitle; }
            set { voiceCodeTitle = value; RaisePropertyChanged("VoiceCodeTitle"); }
        }
        private Visibility codeVisibility = Visibility.Visible;
        public Visibility CodeVisibility
        {
            get { return codeVisibility; }
            set { codeVisibility = value; RaisePropertyChanged("CodeVisibility"); }
        }
        private Visibility voiceCodeVisibility = Visibility.Collapsed;
        public Visibility VoiceCodeVisibility
        {
            get { return voiceCodeVisibility; }
            set { voiceCodeVisibility = value; RaisePropertyChanged("VoiceCodeVisibility"); }
        }
        private bool isCodeEnabled=true;
        public bool IsCodeEnabled
        {
            get { return isCodeEnabled; }
            set { isCodeEnabled = value; RaisePropertyChanged("IsCodeEnabled"); }
        }
        private bool isVoiceCodeEnabled = false;
        public bool IsVoiceCodeEnabled
        {
            get { return isVoiceCodeEnabled; }
            set { isVoiceCodeEnabled = value; RaisePropertyChanged("IsVoiceCodeEnabled"); }
        }
        /// <summary>
        /// Set true only when a send reports 发送成功; NextCommand's can-execute test needs it together
        /// with a non-blank code.
        /// </summary>
        private bool isNextEnable = false;
        public bool IsNextEnable
        {
            get { return isNextEnable; }
            set { isNextEnable = value; RaisePropertyChanged("IsNextEnable"); }
        }
        private bool isOK = false;
        public bool IsOK
        {
            get { return isOK; }
            set { isOK = value; RaisePropertyChanged("IsOK"); }
        }
        /// <summary>
        /// Inline feedback for step one, assigned only on failure paths.
        /// </summary>
        private string step1ErrorInfo = string.Empty;
        public string Step1ErrorInfo
        {
            get { return step1ErrorInfo; }
            set { step1ErrorInfo = value; RaisePropertyChanged("Step1ErrorInfo"); }
        }
        /// <summary>
        /// Inline feedback for step two, set on a password mismatch or a failed reset response.
        /// </summary>
        private string step2ErrorInfo = string.Empty;
        public string Step2ErrorInfo
        {
            get { return step2ErrorInfo; }
            set { step2ErrorInfo = value;RaisePropertyChanged("Step2ErrorInfo"); }
        }

        /// <summary>
        /// The parameter must be the ForgetPwdWindow. PasswordBox.Password is not a bindable
        /// dependency property, so the view model reads the boxes through the window and watches
        /// PasswordChanged here.
        /// </summary>
        public ICommand ForgetPwdWindowLoadedCommand
        {
            get
            {
                return new RelayCommand<object>(o =>
                {
                    window = (ForgetPwdWindow)o;
                    codeTimer = new Timer(1000);
                    codeTimer.Elapsed += codeTimer_Elapsed;
                    voiceCodeTimer = new Timer(1000);
                    voiceCodeTimer.Elapsed += voiceCodeTimer_Elapsed;
                    window.pBoxPwd.PasswordChanged += (sender, e) =>
                    {
                        // Each hint text shows only while its box is blank or whitespace, and
                        // collapses as soon as something is typed.
                        if (string.IsNullOrWhiteSpace(window.pBoxPwd.Password))
                        {
                            window.txtPwd.Visibility  = Visibility.Visible;
                        }
                        else
                        {
                            window.txtPwd.Visibility = Visibility.Collapsed;
                        }
                    };
                    window.pBoxPwdAgain.PasswordChanged += (sender, e) =>
                    {
                        if (string.IsNullOrWhiteSpace(window.pBoxPwdAgain.Password))
                        {
                            window.txtPwdAgain.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            window.txtPwdAgain.Visibility = Visibility.Collapsed;
                        }
                    };
                });
            }
        }

        public ICommand BtnCloseCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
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
                    // Tests the backing field and reports a missing number inline rather than in a
                    // message box.
                    if (string.IsNullOrWhiteSpace(phoneNumber))
                    {
                        Step1ErrorInfo = "请输入手机号码";
                        return;
                    }
                    // A synchronous signed GET on the calling thread; the code is only sent once
                    // the server has returned a user for this number.
                    var request = new GetPhoneUserHandler(phoneNumber);
                    var result = request.GetWithSign();
                    if (result != null && result.ResponseStatus == 1)
                    {
                        // A successful response with null Data means no account has this number.
                        if (result.Data == null)
                        {
                            Step1ErrorInfo = "手机号码不存在";
                        }
                        else
                        {
                            teacherId = result.Data.ToString();
                            // The button stays disabled until ResetCode; after the countdown the
                            // voice button replaces this one.
                            IsCodeEnabled = false;
                            codeTimer.Start();
                            SendCode();
                        }
                    }
                    else
                    {
                        // A null or non-1 lookup response disables nothing and starts no
                        // countdown.
                        Step1ErrorInfo = "发送失败！";
                    }
                });
            }
        }

        public ICommand GetVoiceCodeCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Reuses the codeId stored by the last send; the voice button only becomes
                    // enabled after the code countdown ends.
                    IsVoiceCodeEnabled = false;
                    voiceCodeTimer.Start();
                    SendVoiceCode(codeId);
                });
            }
        }

        public ICommand NextCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    try
                    {
                        // Sends the last codeId with the typed code, and the server answers with a
                        // boolean in Data.
                        var request = new ValidCodeHandler(codeId, UserCode);
                        request.PostWithSignAsync(null, (HttpResponseModel result) =>
                        {
                            window.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (result != null && result.ResponseStatus == 1)
                                {
                                    // True moves the window to step two and false shows an inline
                                    // error; a null or non-1 response does nothing.
                                    if (Convert.ToBoolean(result.Data.ToString()))
                                    {
                                        window.Next();
                                    }
                                    else
                                    {
                                        Step1ErrorInfo = "验证失败，请稍后重试！";
                                    }
                                }
                            }));
                        });
                    }
                    catch (Exception ex)
                    {
                        // Covers only creating and starting the request; the callback runs later
                        // on the dispatcher.
                        LogHelper.Error(ex);
                        Step1ErrorInfo = "验证失败，请稍后重试！";
                    }
                }, () =>
                {
                    // Evaluated from current state whenever WPF asks: after 发送成功 with code "1234"
                    // it is enabled, but with a blank code, or before any successful send, it is
                    // not.
                    return IsNextEnable && !string.IsNullOrWhiteSpace(UserCode);
                });
            }
        }

        public ICommand OkCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // String inequality is ordinal, so a difference in case or a trailing space
                    // counts as a mismatch and stops here.
                    if (window.pBoxPwd.Password != window.pBoxPwdAgain.Password)
                    {
                        Step2ErrorInfo = "两次输入密码不一致！";
                        return;
                    }
                    // The step-one code and codeId travel again with the new password, and
                    // teacherId becomes the UserId.
                    var model = new UpdatePwdDirectlyModel()
                    {
                        Code = userCode,
                        CodeId = codeId,
                        Password = window.pBoxPwd.Password,
                        UserId = teacherId
                    };
                    var request = new UpdatePasswordDirectlyHandler();
                    request.PostWithSignAsync(model, (HttpResponseModel result) =>
                    {
                        window.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (result != null && result.ResponseStatus == 1)
                            {
                                if (Convert.ToBoolean(result.Data.ToString()))
                                {
                                    // When Data is true, a cache entry keyed by ConfigBase.UserId
                                    // is written under ConfigBase.AuthenticationDirectory before
                                    // window.Success is called.
                                    DataCache.SaveCacheData(ConfigBase.AuthenticationDirectory, ConfigBase.UserId, ConfigBase.UserId, true);
                                    window.Success();
                                }
                                else
                                {
                                    // A successful response whose Data is false goes to
                                    // window.Fail; a null or non-1 response only sets the error
                                    // text.
                                    window.Fail();
                                }
                            }
                            else
                            {
                                Step2ErrorInfo = "重置失败，请稍后重试！";
                            }
                        }));
                    });
                },()=>{
                    // The null check matters because WPF can query this before Loaded has stored
                    // the window; both boxes must be non-blank.
                    return window!=null&&!string.IsNullOrWhiteSpace(window.pBoxPwd.Password)
                        &&!string.IsNullOrWhiteSpace(window.pBoxPwdAgain.Password);
                });
            }
        }

        public ICommand RetryCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Delegates to the window; no view-model state is reset here, so codeId,
                    // teacherId, IsNextEnable and the error texts keep their values.
                    window.Retry();
                });
            }
        }

        /// <summary>
        /// Elapsed fires on a thread-pool thread each second. From 30 the caption shows 30s down to
        /// 1s, and the 31st tick sees 0 and resets.
        /// </summary>
        void voiceCodeTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (waitTime == 0)
            {
                ResetVoiceCode();
            }
            else
            {
                VoiceCodeTitle = string.Format("{0}s", waitTime);
                waitTime--;
            }
        }

        /// <summary>
        /// At zero, it hides the code button and shows an enabled voice button before ResetCode, so
        /// from then on only voice codes can be requested.
        /// </summary>
        void codeTimer_Elapsed(object sender, ElapsedEventArgs e)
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
                CodeTitle = string.Format("{0}s", waitTime);
                waitTime--;
            }
        }

        /// <summary>
        /// Restores the counter, caption and button after a timeout or a failed send, and stops the
        /// timer so it no longer ticks.
        /// </summary>
        private void ResetCode()
        {
            waitTime = 30;
            codeTimer.Stop();
            CodeTitle = "获取验证码";
            IsCodeEnabled = true;
        }

        /// <summary>
        /// Voice counterpart of ResetCode, letting the voice button start another 30-second
        /// countdown.
        /// </summary>
        private void ResetVoiceCode()
        {
            waitTime = 30;
            voiceCodeTimer.Stop();
            VoiceCodeTitle = "获取语音验证码";
            IsVoiceCodeEnabled = true;
        }

        private void SendCode()
        {
            // Posts the phone number with no body, and the callback is marshalled to the UI thread
            // before it touches bound properties.
            var request = new SendPhoneCodeHandler(phoneNumber);
            request.PostWithSignAsync(null, (HttpResponseModel result) =>
            {
                window.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (result != null && result.ResponseStatus == 1)
                    {
                        var model = JsonHelper.ToObject<PhoneCodeModel>(result.Data.ToString());
                        // Stored before the status check, so a failed send still replaces the
                        // previous id.
                        codeId = model.CodeId;
                        switch (model.SendStatus)
                        {
                            case E_PhoneCode_Send.手机号码有误:
                                ResetCode();
                                Step1ErrorInfo = E_PhoneCode_Send.手机号码有误.ToString();
                                break;
                            // Success keeps the countdown running and unlocks the Next command
                            // through IsNextEnable.
                            case E_PhoneCode_Send.发送成功:
                                IsNextEnable = true;
                                break;
                            case E_PhoneCode_Send.发送失败:
                                ResetCode();
                                Step1ErrorInfo = E_PhoneCode_Send.发送失败.ToString();
                                break;
                            case E_PhoneCode_Send.太频繁:
                                ResetCode();
                                Step1ErrorInfo = E_PhoneCode_Send.太频繁.ToString();
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        // Transport or server failure: the countdown started by GetCodeCommand
                        // keeps running.
                        Step1ErrorInfo = "发送失败！";
                    }
                }));
            });
        }

        private void SendVoiceCode(string codeId)
        {
            // The parameter shadows the field, which is why the response id is stored through
            // this.codeId.
            var request = new SendVoicePhoneCodeHandler(codeId);
            request.PostWithSignAsync(null, (HttpResponseModel result) =>
            {
                window.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (result != null && result.ResponseStatus == 1)
                    {
                        var model = JsonHelper.ToObject<PhoneCodeModel>(result.Data.ToString());
                        // Every status name, success included, appears in a message box; the
                        // failure cases then reset the voice countdown.
                        IxroVoMessageBox.Show(window, model.SendStatus.ToString());
                        this.codeId = model.CodeId;
                        switch (model.SendStatus)
                        {
                            case E_PhoneCode_Send.手机号码有误:
                                ResetVoiceCode();
                                break;
                            case E_PhoneCode_Send.发送成功:
                                IsNextEnable = true;
                                break;
                            case E_PhoneCode_Send.发送失败:
                                ResetVoiceCode();
                                break;
                            case E_PhoneCode_Send.太频繁:
                                ResetVoiceCode();
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        // Unlike the status message above, this failure is reported inline, and
                        // the voice countdown keeps running.
                        Step1ErrorInfo = "发送失败！";
                    }
                }));
            });
        }
    }
}
