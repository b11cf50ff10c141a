namespace Quabetor.HttpRequest.Models.TeacherAttend
{
    /// <summary>
    /// 统计考勤状态
    /// </summary>
    public enum E_Attend_Status
    {
        /// <summary>
        /// 未设定任何状态
        /// </summary>
        正常=0,
        /// <summary>
        /// Value 0 is the default, normal status, so values 1 to 3 are the exceptions.
        /// </summary>
        请假 = 1,
        加班 = 2,
        出差=3
    }
}
