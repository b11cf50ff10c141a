namespace Quabetor.HttpRequest.Models.TeacherAttend
{
    /// <summary>
    /// 卡号状态（/api/StudentCard/GetCardStatus 的结果：0 新卡，2 已绑定）
    /// </summary>
    public enum E_Card_ExistStatus
    {
        不存在 = 0,
        已绑定 = 2
    }
}
