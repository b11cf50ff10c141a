/*
 * Add-grade outcomes 0 to 3; value 3 reports a name that does not end in 班.
 */
namespace Quabetor.HttpRequest.Models.ClassInfo
{
    /// <summary>
    /// 添加年级结果
    /// </summary>
    public enum E_AddGrade_Status
    {
        添加失败 = 0,
        添加成功 = 1,
        名称重复 = 2,
        必须以班结尾 = 3
    }
}
