/*
 * Password change outcomes, where 0 means a wrong old password and 1 means success.
 */
namespace Quabetor.HttpRequest.Models.PersonalInfo
{
    /// <summary>
    /// 修改密码结果
    /// </summary>
    public enum E_UpdatePassword
    {
        原密码错误   = 0,
        修改成功 = 1,
        修改失败 = 2
    }
}
