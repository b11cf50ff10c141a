namespace Quabetor.HttpRequest.Models.TeacherInfo
{
    /// <summary>
    /// 教师状态
    /// </summary>
    public enum E_Teacher_Status
    {
        /// <summary>
        /// 正常
        /// </summary>
        正常 = 0,
        /// <summary>
        /// 离职
        /// </summary>
        离职 = 1,
        /// <summary>
        /// 离班
        /// </summary>
        离班 = 2
    }
}
