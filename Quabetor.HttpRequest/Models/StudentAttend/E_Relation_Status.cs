namespace Quabetor.HttpRequest.Models.StudentAttend
{
    /// <summary>
    /// 关系人状态
    /// </summary>
    public enum E_Relation_Status
    {
        /// <summary>
        /// 未有动作
        /// </summary>
        默认=0,
        /// <summary>
        /// 重复关系名
        /// </summary>
        重复关系名 = 1,
        /// <summary>
        /// 重复手机号
        /// </summary>
        重复手机号 = 2,
        /// <summary>
        /// 成功执行请求
        /// </summary>
        成功 = 3,
        /// <summary>
        /// 发生异常
        /// </summary>
        出错 = 4,
    }
}
