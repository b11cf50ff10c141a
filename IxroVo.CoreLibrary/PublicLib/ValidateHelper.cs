/*
 * Accepts exactly 11 digits that start with 1 followed by a digit from 3 to 9; null returns false.
 */
using System.Text.RegularExpressions;

namespace IxroVo.CoreLibrary.PublicLib
{
    /// <summary>
    /// 验证帮助类
    /// </summary>
    public static class ValidateHelper
    {
        /// <summary>
        /// 是否手机号码（11位，1开头，第二位3-9）
        /// </summary>
        public static bool IsMobilePhoneNumber(string input)
        {
            return input != null && Regex.IsMatch(input, @"^1[3-9]\d{9}$");
        }
    }
}
