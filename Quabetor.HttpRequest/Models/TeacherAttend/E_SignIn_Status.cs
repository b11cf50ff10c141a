/*
 * Sign-in states: 0 not signed in, 1 on time, 2 late.
 */
namespace Quabetor.HttpRequest.Models.TeacherAttend
{
    /// <summary>
    /// 签到状态状态
    /// </summary>
    public enum E_SignIn_Status
    {
        未签到 = 0,
        正常=1,
        迟到=2
    }
}
