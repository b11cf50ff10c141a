/*
 * Sign-out states: 0 not signed out, 1 normal, 2 left early.
 */
namespace Quabetor.HttpRequest.Models.TeacherAttend
{
    /// <summary>
    /// 签退状态
    /// </summary>
    public enum E_SignOut_Status
    {
        未签退 = 0,
        正常=1,
        早退=2,
    }
}
