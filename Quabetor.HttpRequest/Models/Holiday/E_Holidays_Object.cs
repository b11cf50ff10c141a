/*
 * Whom a holiday applies to: 0 everyone, 1 teachers only, 2 students only.
 */
namespace Quabetor.HttpRequest.Models.Holiday
{
    /// <summary>
    /// 节假日应用方面
    /// </summary>
    public enum E_Holidays_Object
    {
        全部 = 0,
        仅教师 = 1,
        仅学生 = 2
    }
}
