/*
 * School year states 0 to 3; value 3 marks a year close to expiring.
 */
namespace Quabetor.HttpRequest.Models.SchoolYear
{
    /// <summary>
    /// 学授年状态
    /// </summary>
    public enum E_SchoolYear_Status
    {
        未开始 = 0,
        正常 = 1,
        已结束 = 2,
        即将到期 = 3
    }
}
