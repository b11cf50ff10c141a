namespace IxroVo.CoreLibrary.PublicLib
{
    /// <summary>
    /// 公共枚举
    /// </summary>
    public static class EnumHelper
    {
        /// <summary>
        /// 接口响应状态
        /// </summary>
        public enum HttpResponseState
        {
            Success = 1
        }
    }
}
