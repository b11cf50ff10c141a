/*
 * Login result codes 1 to 5; a default zero value matches no member.
 */
namespace Quabetor.HttpRequest.Models.Account
{
    /// <summary>
    /// 登录结果
    /// </summary>
    public enum E_Login
    {
        登录成功 = 1,
        用户不存在 = 2,
        密码错误 = 3,
        无管理权限=4,
        帐号异常=5
    }
}
