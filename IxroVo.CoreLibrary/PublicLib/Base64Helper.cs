/*
 * Encodes text as UTF-8 bytes and then as Base64. Null is treated as an empty string, so it yields
 * an empty result instead of throwing.
 */
using System;
using System.Text;

namespace IxroVo.CoreLibrary.PublicLib
{
    /// <summary>
    /// Base64帮助类
    /// </summary>
    public static class Base64Helper
    {
        /// <summary>
        /// 字符串（UTF-8）转Base64
        /// </summary>
        public static string Base64Encode(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? string.Empty));
        }
    }
}
