/*
 * Encrypts and decrypts strings with DES using the fixed key and IV below, with ciphertext passed
 * as Base64 and plaintext as UTF-8. DES.Create defaults to CBC mode with PKCS7 padding.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace IxroVo.CoreLibrary.PublicLib
{
    /// <summary>
    /// DES加解密帮助类（结果为Base64字符串）
    /// </summary>
    public static class DESEncryptHelper
    {
        /// <summary>
        /// DES needs both key and IV to be exactly 8 bytes; an ASCII string of any other length
        /// makes creating the transform throw.
        /// </summary>
        private static readonly byte[] Key = Encoding.ASCII.GetBytes("IxroVo#1");
        private static readonly byte[] IV = Encoding.ASCII.GetBytes("Quabetor");

        /// <summary>
        /// 加密
        /// </summary>
        public static string Encrypt(string text)
        {
            using (DES des = DES.Create())
            using (ICryptoTransform encryptor = des.CreateEncryptor(Key, IV))
            {
                byte[] data = Encoding.UTF8.GetBytes(text ?? string.Empty);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        /// <summary>
        /// 解密，密文无效时返回空字符串
        /// </summary>
        public static string Decrypt(string text)
        {
            try
            {
                using (DES des = DES.Create())
                using (ICryptoTransform decryptor = des.CreateDecryptor(Key, IV))
                {
                    // Bad Base64, wrong padding or a null argument all end in the catch. An empty
                    // return can therefore mean a failure or an encrypted empty string.
                    byte[] data = Convert.FromBase64String(text);
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                return string.Empty;
            }
        }
    }
}
