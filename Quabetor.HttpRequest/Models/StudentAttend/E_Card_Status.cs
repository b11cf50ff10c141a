/*
 * Card issue state: 0 cancelled, 1 normal, 2 not yet issued.
 */
namespace Quabetor.HttpRequest.Models.StudentAttend
{
    /// <summary>
    /// 发卡状态
    /// </summary>
    public enum E_Card_Status
    {
        已注销 = 0,
        正常 = 1,
        未发卡 = 2
    }
}
