/*
 * Scheduling results 0 to 3, where 0 means no shift is scheduled.
 */
namespace Quabetor.HttpRequest.Models.TeacherAttend
{
    /// <summary>
    /// 排班考勤结果状态
    /// </summary>
    public enum E_ArrangeWorkTime_Status
    {
        未排班 = 0,
        已排班 = 1,
        公休 = 2,
        法定节假日 = 3
    }
}
