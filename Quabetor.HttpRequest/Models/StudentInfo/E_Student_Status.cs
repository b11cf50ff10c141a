namespace Quabetor.HttpRequest.Models.StudentInfo
{
    /// <summary>
    /// 学生状态
    /// </summary>
    public enum E_Student_Status
    {
        /// <summary>
        /// 正常
        /// </summary>
        正常 = 0,
        /// <summary>
        /// 转校
        /// </summary>
        转校 = 1,
        /// <summary>
        /// 毕业
        /// </summary>
        毕业 = 2,
        /// <summary>
        /// 退学
        /// </summary>
        退学 = 3,
        /// <summary>
        /// 调班
        /// </summary>
        调班 = 4
    }
}
