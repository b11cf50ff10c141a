/*
 * Student attendance flag with two values: 0 absent, 1 present.
 */
namespace Quabetor.HttpRequest.Models.StudentAttend
{
    public enum E_Attend_Status
    {
        缺勤 = 0,
        出勤 = 1
    }
}
