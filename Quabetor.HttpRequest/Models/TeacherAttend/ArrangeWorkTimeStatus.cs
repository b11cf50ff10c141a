namespace Quabetor.HttpRequest.Models.TeacherAttend
{
    /// <summary>
    /// 排班考勤状态 界面计算时用的状态（注意与后台区分）
    /// </summary>
    public enum ArrangeWorkTimeStatus
    {
        /// <summary>
        /// 未设定时客户端显示0的状态
        /// </summary>
        正常上班 = 0,
        /// <summary>
        /// The numbering differs from E_ArrangeWorkTime_Status, where public rest is 2 and
        /// unscheduled is 0. Values must be mapped, not cast, between the two.
        /// </summary>
        公休 = 1,
        法定节假日 = 2,
        未排班 = 3
    }
}
