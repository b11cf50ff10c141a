/*
 * Visibility scopes 0 to 3, declared on one line with explicit values.
 */
namespace Quabetor.HttpRequest.Models.Courseware
{
    /// <summary>
    /// 权限范围
    /// </summary>
    public enum E_LimitType
    {
        公开 = 0, 订阅可见 = 1, 私密 = 2, 本园可见 = 3
    }
}
