/*
 * Restore outcomes: 0 success, 1 already in a new kindergarten, 2 failure.
 */
namespace Quabetor.HttpRequest.Models.TeacherInfo
{
    public enum E_Restore_Status
    {
        成功 = 0,
        已入新园 = 1,
        失败 = 2
    }
}
