/*
 * Phone binding outcomes with explicit values 1 to 4; there is no zero member.
 */
namespace Quabetor.HttpRequest.Models.Account
{
    public enum E_BindPhone
    {
        绑定成功 = 1,
        绑定失败 = 2,
        手机号有误=3,
        验证码有误=4
    }
}
