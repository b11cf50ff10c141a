/*
 * Growth login outcomes 0 to 4, where 0 means the username and password do not match.
 */
namespace Quabetor.HttpRequest.Models.Account
{
    public enum E_GrowingLogin
    {
        用户名和密码不匹配 = 0,
        登录成功 = 1,
        用户名不存在 = 2,
        未开通成长 = 3,
        帐户被停用 = 4
    }
}
