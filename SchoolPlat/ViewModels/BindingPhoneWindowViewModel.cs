/*
 * Drives a dialog that binds a phone number to the signed-in user. The user requests an SMS code
 * and waits out a 30-second countdown, after which a voice-code button replaces the text-code
 * button; the user then submits the code to bind the number. The Loaded command stores the window
 * and creates both one-second timers, so it must run before any other command. The sends and the
 * bind are asynchronous signed posts whose callbacks are marshalled onto the window's dispatcher.
 * Each send callback stores the server's codeId, which the voice request and the bind request send
 * back, and both countdowns share the single waitTime counter.
 */
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using IxroVo.ControlLibrary;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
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
    public class BindingPhoneWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Set only by the Loaded command, yet every other command and callback dereferences it, so
        /// they all depend on Loaded having run first.
        /// </summary>
        private BindingPhoneWindow window;
        /// <summary>
        /// Seconds left in whichever countdown is running; both timer handlers read and decrement
        /// this one field, and each reset method puts it back to 30.
        /// </summary>
        private int waitTime = 30;
        /// <summary>
        /// Server-issued id of the last code sent, overwritten by each send response whatever its
        /// status; the voice request and the bind request both send it back.
        /// </summary>
        private string codeId = string.Empty;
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
        /// <summary>
        /// The code button starts visible and the voice button collapsed; they swap once, when the
        /// first code countdown reaches zero, and nothing here swaps them back.
        /// </summary>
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
        private bool isCodeEnabled = true;
        public bool IsCodeEnabled
        {
            get { return isCodeEnabled; }
            set { isCodeEnabled = value; RaisePropertyChanged("IsCodeEnabled"); }
        }
        /// <summary>
        /// The voice button stays disabled until the text-code countdown expires and enables it.
        /// </summary>
        private bool isVoiceCodeEnabled = false;
        public bool IsVoiceCodeEnabled
        {
            get { return isVoiceCodeEnabled; }
            set { isVoiceCodeEnabled = value; RaisePropertyChanged("IsVoiceCodeEnabled"); }
        }
        private bool isOK = false;
        public bool IsOK
        {
            get { return isOK; }
            set { isOK = value; RaisePropertyChanged("IsOK"); }
        }

        /// <summary>
        /// Expects the window itself as the command parameter, and the cast throws if any other
        /// object is passed; both timers tick every 1000 ms but are not started here.
        /// </summary>
        public ICommand BindingPhoneWindowLoadedCommand
        {
            get
            {
                return new RelayCommand<object>(o =>
                {
                    window = (BindingPhoneWindow)o;
                    codeTimer = new Timer(1000);
                    codeTimer.Elapsed += codeTimer_Elapsed;
                    voiceCodeTimer = new Timer(1000);
                    voiceCodeTimer.Elapsed += voiceCodeTimer_Elapsed;
                });
            }
        }

        public ICommand BtnCloseCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Setting DialogResult on a window shown with ShowDialog closes it, reporting
                    // the dialog as cancelled.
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
                    // A blank or whitespace-only number stops here, before the button is disabled
                    // or the timer started.
                    if (string.IsNullOrWhiteSpace(PhoneNumber))
                    {
                        IxroVoMessageBox.Show(window, "请输入手机号码！");
                        return;
                    }
                    // The button is disabled and the countdown started before the request goes
                    // out, so a second send can't start while one is in flight; the failure
                    // statuses in SendCode undo this through ResetCode.
                    IsCodeEnabled = false;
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
                    // Sends the stored codeId rather than the phone number, so this reuses
                    // whatever id the last send response stored; the button only becomes enabled
                    // once the code countdown has ended.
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
                        // An empty code is rejected locally with a message, and nothing is sent.
                        if (string.IsNullOrWhiteSpace(UserCode))
                        {
                            IxroVoMessageBox.Show(window, "请输入验证码！");
                            return;
                        }
                        // Combines the typed number and code, the server's codeId and the
                        // signed-in user's id from ConfigBase into one request body.
                        var model = new BindPhoneModel()
                        {
                            CodeId = codeId,
                            CodeNo = UserCode,
                            Phone = PhoneNumber,
                            UserId = ConfigBase.UserId
                        };
                        var request = new BindPhoneHandler();
                        // The callback runs off the UI thread, so it goes through window.Dispatcher
                        // like the send callbacks.
                        request.PostWithSignAsync(model, (HttpResponseModel result) =>
                        {
                            window.Dispatcher.BeginInvoke(new Action(() =>
                            {
                            // Only a response with ResponseStatus 1 is handled; a null result or
                            // any other status leaves the dialog open and shows nothing.
                            if (result != null && result.ResponseStatus == 1)
                            {
                                // Data is parsed as an E_BindPhone value and its name is shown
                                // whatever it is; only 绑定成功 sets DialogResult true, which closes
                                // the dialog.
                                var e = JsonHelper.ToObject<E_BindPhone>(result.Data.ToString());
                                IxroVoMessageBox.Show(window, e.ToString());
                                if (e == E_BindPhone.绑定成功)
                                {
                                    window.DialogResult=true;
                                }
                            }
                            }));
                        });
                    }
                    catch (Exception ex)
                    {
                        // This catch covers building and starting the request; the response
                        // callback runs later on the dispatcher, outside this try.
                        LogHelper.Error(ex);
                        IxroVoMessageBox.Show(window, "绑定失败，请稍后重试！");
                    }
                });
            }
        }

        /// <summary>
        /// Elapsed is raised on a thread-pool thread once a second while voiceCodeTimer runs.
        /// Starting from 30, the first 30 ticks show 30s, 29s … 1s, and the 31st tick sees 0 and
        /// resets, so the button stays disabled for about 31 seconds.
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
        /// Runs the same countdown for the text code, but on reaching 0 it first hides the code
        /// button and shows an enabled voice button, then calls ResetCode, so the text-code button
        /// is not shown again.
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
        /// Puts the shared counter back to 30 and stops the timer so the next countdown starts
        /// fresh; both the timeout path and the send-failure statuses use it.
        /// </summary>
        private void ResetCode()
        {
            waitTime = 30;
            codeTimer.Stop();
            CodeTitle = "获取验证码";
            IsCodeEnabled = true;
        }

        /// <summary>
        /// Voice counterpart of ResetCode; afterwards the voice button can be pressed again for
        /// another 30-second countdown.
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
            // Posts the phone number with no body; the callback goes through the dispatcher
            // because it changes bound properties and shows message boxes.
            var request = new SendPhoneCodeHandler(phoneNumber);
            request.PostWithSignAsync(null, (HttpResponseModel result) =>
            {
                window.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (result != null && result.ResponseStatus == 1)
                    {
                        var model = JsonHelper.ToObject<PhoneCodeModel>(result.Data.ToString());
                        // Stored before the status check, so even a failed send replaces the
                        // previous id.
                        codeId = model.CodeId;
                        switch (model.SendStatus)
                        {
                            // Each failure status stops the countdown, re-enables the button and
                            // shows the status name; a status not listed falls to default and
                            // leaves the countdown running.
                            case E_PhoneCode_Send.手机号码有误:
                                ResetCode();
                                IxroVoMessageBox.Show(window, E_PhoneCode_Send.手机号码有误.ToString());
                                break;
                            // On success the countdown keeps running and only IsOK changes.
                            case E_PhoneCode_Send.发送成功:
                                IsOK = true;
                                break;
                            case E_PhoneCode_Send.发送失败:
                                ResetCode();
                                IxroVoMessageBox.Show(window, E_PhoneCode_Send.发送失败.ToString());
                                break;
                            case E_PhoneCode_Send.太频繁:
                                ResetCode();
                                IxroVoMessageBox.Show(window, E_PhoneCode_Send.太频繁.ToString());
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        // A null or non-1 response only shows a message; the countdown started by
                        // GetCodeCommand keeps running to its end.
                        IxroVoMessageBox.Show(window, "发送失败！");
                    }
                }));
            });
        }

        private void SendVoiceCode(string codeId)
        {
            // The parameter shadows the field of the same name, which is why the response id is
            // stored through this.codeId.
            var request = new SendVoicePhoneCodeHandler(codeId);
            request.PostWithSignAsync(null, (HttpResponseModel result) =>
            {
                window.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (result != null && result.ResponseStatus == 1)
                    {
                        var model = JsonHelper.ToObject<PhoneCodeModel>(result.Data.ToString());
                        // The status name is shown for every status, success included, before the
                        // switch; the failure cases then reset the voice countdown without a
                        // second message.
                        IxroVoMessageBox.Show(window, model.SendStatus.ToString());
                        this.codeId = model.CodeId;
                        switch (model.SendStatus)
                        {
                            case E_PhoneCode_Send.手机号码有误:
                                ResetVoiceCode();
                                break;
                            case E_PhoneCode_Send.发送成功:
                                IsOK = true;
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
                        IxroVoMessageBox.Show(window, "发送失败！");
                    }
                }));
            });
        }
    }
}
