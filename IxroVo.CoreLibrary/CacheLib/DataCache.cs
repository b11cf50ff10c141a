/*
 * Writes string data, optionally DES-encrypted, to per-account files and checks whether such a
 * file exists. Both methods build the path the same way through GetCacheFile.
 */
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using System.IO;

namespace IxroVo.CoreLibrary.CacheLib
{
    /// <summary>
    /// 本地缓存：按登录账号分目录保存的 .data 文件（目录\账号\键.data）
    /// </summary>
    public static class DataCache
    {
        private static string GetCacheFile(string directory, string key)
        {
            return Path.Combine(directory + ConfigBase.UserAccount, key + ".data");
        }

        /// <summary>
        /// 保存缓存数据
        /// </summary>
        /// <param name="directory">缓存目录</param>
        /// <param name="key">键（文件名）</param>
        /// <param name="data">数据</param>
        /// <param name="isEncrypt">是否DES加密保存</param>
        public static void SaveCacheData(string directory, string key, string data, bool isEncrypt)
        {
            string file = GetCacheFile(directory, key);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, isEncrypt ? DESEncryptHelper.Encrypt(data) : data);
        }

        /// <summary>
        /// 缓存数据是否存在
        /// </summary>
        public static bool ExsitsCacheData(string directory, string key)
        {
            return File.Exists(GetCacheFile(directory, key));
        }
    }
}
