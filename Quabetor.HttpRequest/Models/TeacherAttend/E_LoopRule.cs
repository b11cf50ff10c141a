/*
 * Repeat rule with two values: 0 repeats by day, 1 repeats by week.
 */
namespace Quabetor.HttpRequest.Models.TeacherAttend
{
    /// <summary>
    /// 重复规则
    /// </summary>
    public enum E_LoopRule
    {
        按天循环=0,
        按周循环=1
    }
}
