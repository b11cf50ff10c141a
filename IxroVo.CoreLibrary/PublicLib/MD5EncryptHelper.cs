/*
 * Hashes the UTF-8 bytes of a string with MD5 and returns 32 lowercase hex characters. Null is
 * hashed as the empty string.
 */
using System.Security.Cryptography;
using System.Text;

namespace IxroVo.CoreLibrary.PublicLib
{
    /// <summary>
    /// MD5加密帮助类
    /// </summary>
    public static class MD5EncryptHelper
    {
        /// <summary>
        /// MD5加密（UTF-8字节），返回32位小写十六进制字符串
        /// </summary>
        public static string Encry(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    // "x2" gives two lowercase digits per byte, padding 0x0A to "0a", so 16 hash
                    // bytes become 32 characters.
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
