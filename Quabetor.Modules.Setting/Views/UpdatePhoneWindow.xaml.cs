/*
 * Dialog that binds a new phone number through an SMS or voice verification code. Requesting a
 * code disables its button, starts a one-second countdown timer and posts a send request. The
 * response stores codeId and either enables OK on success or resets the countdown on a
 * send-failure status. When the SMS countdown runs out the SMS button is replaced by the voice
 * button, whose request reuses the stored codeId. OK posts the phone, code and codeId, and only a
 * 绑定成功 result stores PhoneNumber and sets DialogResult to true.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary;
using IxroVo.CoreLibrary.CoreBase;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.Account;
using IxroVo.CoreLibrary.PublicLib;
using System;
using System.Windows;
using System.Timers;

namespace Quabetor.Modules.Setting.Views
{
    /// <summary>
    /// 修改手机号窗体
    /// </summary>
    public partial class UpdatePhoneWindow : Window
    {
        #region 成员变量
        //计时器
        Timer codeTimer;
        /// <summary>
        /// Both timers fire every 1000 ms and share the single waitTime counter below; codeId holds
        /// the id from the latest status-1 send response and is passed to both the voice request
        /// and the bind request.
        /// </summary>
        Timer voiceCodeTimer;
        #endregion
        #region 属性
        /// <summary>
        /// 手机号码
        /// </summary>
        public string PhoneNumber { get; set; }
        /// <summary>
        /// 等待时间递减
        /// </summary>
        private int waitTime = 30;
        //验证码ID
        string codeId = string.Empty;
        #endregion
        #region 公开方法
        public UpdatePhoneWindow()
        {
            InitializeComponent();
            btnClose.Click += BtnClose_Click;

            btnOK.Click += BtnOK_Click;

            btnGetCode.Click += BtnGetCode_Click;

            btnGetVoiceCode.Click += BtnGetVoiceCode_Click;

            //计时器
            codeTimer = new Timer(1000);
            codeTimer.Elapsed += codeTimer_Elapsed;
            //声音验证码计时器
            voiceCodeTimer = new Timer(1000);
            voiceCodeTimer.Elapsed += voiceCodeTimer_Elapsed;
        }
        #endregion
        #region 页面事件
        /// <summary>
        /// 点击获取语音验证码按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnGetVoiceCode_Click(object sender, RoutedEventArgs e)
        {
            btnGetVoiceCode.IsEnabled = false;
            // The countdown starts before the request is posted, so the button stays disabled
            // until the count reaches zero or a failure status resets it.
            voiceCodeTimer.Start();
            //请求
            SendVoiceCode(codeId);
        }
        //点击发送验证码
        private void BtnGetCode_Click(object sender, RoutedEventArgs e)
        {
            if(string.IsNullOrWhiteSpace(txtPhone.Text))
            {
                IxroVoMessageBox.Show(this,"请输入手机号码！");
                return;
            }
            btnGetCode.IsEnabled = false;
            // The phone number is only checked for being blank here; a wrong number comes back as
            // the 手机号码有误 status.
            codeTimer.Start();
            //发送验证码
            SendCode();
        }
        /// <summary>
        /// 提交按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            //手机号不为空
            if (string.IsNullOrWhiteSpace(txtPhone.Text))
            {
                IxroVoMessageBox.Show(this, "请输入手机号码！");
                return;
            }
            //验证码不为空
            if (string.IsNullOrWhiteSpace(txtCode.Text))
            {
                IxroVoMessageBox.Show(this, "请输入验证码！");
                return;
            }
            //参数
            BindPhoneModel model = new BindPhoneModel()
            {
                CodeId=codeId,
                CodeNo=txtCode.Text.Trim(),
                Phone=txtPhone.Text.Trim(),
                UserId=ConfigBase.UserId
            };
            //请求
            new BindPhoneHandler().PostWithSignAsync(model, new Action<HttpResponseModel>(result => Dispatcher.BeginInvoke(new Action(() => {
                // A null response or a status other than 1 shows no message and leaves the window
                // open.
                if (result != null && result.ResponseStatus == 1)
                {
                    // Data is read as an E_BindPhone value, and its enum name is shown as the
                    // message whatever the outcome.
                    var bindPhone = JsonHelper.ToObject<E_BindPhone>(result.Data.ToString());
                    IxroVoMessageBox.Show(this, bindPhone.ToString());
                    if(bindPhone== E_BindPhone.绑定成功)
                    {
                        PhoneNumber = model.Phone;
                        //设置返回值为true
                        DialogResult = true;
                    }
                }
            }))));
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
        #region 成员方法
        /// <summary>
        /// 声音验证码计时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void voiceCodeTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so button updates are
            // marshalled to the UI thread with Dispatcher.Invoke.
            Dispatcher.Invoke(new Action(() =>
            {
                if (waitTime == 0)
                {
                    //重置声音验证码
                    ResetVoiceCode();
                }
                else
                {
                    // Starting at 30, ticks show 30s down to 1s and the 31st tick resets, so one
                    // countdown lasts about 31 seconds.
                    btnGetVoiceCode.Content = string.Format("{0}s", waitTime);
                    waitTime--;
                }
            }));
        }
        /// <summary>
        /// 验证码计时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void codeTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                if (waitTime == 0)
                {
                    // Nothing in this class shows the SMS button again, so after the first
                    // countdown ends the voice button is the only way to request another code.
                    btnGetCode.Visibility = Visibility.Collapsed;
                    btnGetVoiceCode.Visibility = Visibility.Visible;
                    //重置验证码
                    ResetCode();
                }
                else
                {
                    btnGetCode.Content = string.Format("{0}s", waitTime);
                    waitTime--;
                }
            }));
        }
        /// <summary>
        /// ResetCode enables btnGetCode again; only the timer-end path swaps in the voice button.
        /// </summary>
        private void ResetCode()
        {
            // Setting waitTime back to 30 also affects the voice countdown, since both timers
            // share the field.
            waitTime = 30;
            //计时器结束
            codeTimer.Stop();
            btnGetCode.Content = "获取验证码";
            btnGetCode.IsEnabled = true;
        }

        /// <summary>
        /// Counterpart of ResetCode for the voice button; it leaves button visibility unchanged.
        /// </summary>
        private void ResetVoiceCode()
        {
            waitTime = 30;
            //计时器结束
            voiceCodeTimer.Stop();
            btnGetVoiceCode.Content = "获取语音验证码";
            btnGetVoiceCode.IsEnabled = true;
        }
        /// <summary>
        /// 发送验证码
        /// </summary>
        private void SendCode()
        {
            // Only the trimmed phone text goes to the handler, and the posted body is null.
            new SendPhoneCodeHandler(txtPhone.Text.Trim()).PostWithSignAsync(null, new Action<HttpResponseModel>(result =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (result != null && result.ResponseStatus == 1)
                    {
                        // codeId is overwritten on every status-1 response, failure statuses
                        // included.
                        var phoneCodeModel = JsonHelper.ToObject<PhoneCodeModel>(result.Data.ToString());
                        //赋值id
                        codeId = phoneCodeModel.CodeId;
                        switch (phoneCodeModel.SendStatus)
                        {
                            case E_PhoneCode_Send.太频繁:
                            case E_PhoneCode_Send.发送失败:
                            case E_PhoneCode_Send.手机号码有误:
                                // These three statuses stop the countdown at once so the user can
                                // try again; any status other than these and 发送成功 leaves the
                                // countdown running.
                                ResetCode();
                                IxroVoMessageBox.Show(this, phoneCodeModel.SendStatus.ToString());
                                break;
                            case E_PhoneCode_Send.发送成功://开始
                                btnOK.IsEnabled = true;
                                break;
                        }
                    }
                    else
                    {
                        // Here the countdown is not reset, and it keeps running until it reaches
                        // zero.
                        IxroVoMessageBox.Show(this, "发送失败！");
                    }
                }));
            }));
        }

        /// <summary>
        /// 发送语音验证码
        /// </summary>
        private void SendVoiceCode(string codeId)
        {
            // The voice request uses the codeId from the earlier SMS send, which is still empty if
            // no status-1 SMS response has arrived.
            new SendVoicePhoneCodeHandler(codeId).PostWithSignAsync(null, new Action<HttpResponseModel>(result =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (result != null && result.ResponseStatus == 1)
                    {
                        var phoneCodeModel = JsonHelper.ToObject<PhoneCodeModel>(result.Data.ToString());
                        // Unlike SendCode, the status name is shown on success as well.
                        IxroVoMessageBox.Show(this, phoneCodeModel.SendStatus.ToString());
                        //赋值语音ID
                        this.codeId = phoneCodeModel.CodeId;
                        switch (phoneCodeModel.SendStatus)
                        {
                            case E_PhoneCode_Send.太频繁:
                            case E_PhoneCode_Send.发送失败:
                            case E_PhoneCode_Send.手机号码有误:
                                // Only the voice countdown is reset; the visibility of both
                                // buttons stays as it is.
                                ResetVoiceCode();
                                break;
                            case E_PhoneCode_Send.发送成功://开始
                                // Success on either path enables OK, which still requires a
                                // non-blank code before posting.
                                btnOK.IsEnabled = true;
                                break;
                        }
                    }
                    else
                    {
                        IxroVoMessageBox.Show(this, "发送失败！");
                    }
                }));
            }));
        }
        #endregion
    }
}
