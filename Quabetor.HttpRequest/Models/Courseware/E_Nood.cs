namespace Quabetor.HttpRequest.Models.Courseware
{
    /// <summary>
    /// 时段
    /// </summary>
    public enum E_Nood
    {
        /// <summary>
        /// Only two periods exist, and the default value 0 is morning.
        /// </summary>
        上午 = 0, 下午 = 1
    }
}
