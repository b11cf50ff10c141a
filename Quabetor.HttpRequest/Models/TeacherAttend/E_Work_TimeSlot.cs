/*
 * Zero-based values for the first, second and third work period of a shift.
 */
namespace Quabetor.HttpRequest.Models.TeacherAttend
{
    /// <summary>
    /// 上班时段（AddTeacherSignModel.TimeSlot：班次的第一、二、三次上下班）
    /// </summary>
    public enum E_Work_TimeSlot
    {
        One = 0,
        Two = 1,
        Three = 2
    }
}
