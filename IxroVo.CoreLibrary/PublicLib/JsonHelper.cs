/*
 * Thin wrappers over Newtonsoft.Json with default settings. ToObject is also an extension method
 * on string.
 */
using Newtonsoft.Json;

namespace IxroVo.CoreLibrary.PublicLib
{
    /// <summary>
    /// JSON序列化帮助类
    /// </summary>
    public static class JsonHelper
    {
        /// <summary>
        /// 对象转JSON字符串
        /// </summary>
        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// JSON字符串转对象（也可写作 json.ToObject&lt;T&gt;()）
        /// </summary>
        public static T ToObject<T>(this string json)
        {
            // Malformed JSON makes Newtonsoft throw, and the exception reaches the caller.
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
