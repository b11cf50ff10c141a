/*
 * Outcomes of sending a phone verification code, numbered from 0 for failure to 3.
 */
namespace Quabetor.HttpRequest.Models.Account
{
    /// <summary>
    /// 手机验证码发送结果
    /// </summary>
    public enum E_PhoneCode_Send
    {
        发送失败 = 0,
        发送成功 = 1,
        太频繁 = 2,
        手机号码有误 = 3,
    }
}
