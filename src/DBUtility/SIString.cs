/*
 * Static helpers that turn database values into strings, chars and decimals without throwing; the
 * other helpers build on the one-argument TryStr.
 */
using System;
using System.Globalization;

namespace POSTransfer.DBUtility
{
    /// <summary>
    /// 安全的类型转换：null、DBNull或格式不对时不抛异常。
    /// </summary>
    public static class SIString
    {
        /// <summary>
        /// 转为去掉首尾空格的字符串，null或DBNull返回空串。
        /// </summary>
        public static string TryStr(object o)
        {
            // Convert.ToString gives an empty string for both null and DBNull, so Trim never sees
            // null.
            return Convert.ToString(o, CultureInfo.InvariantCulture).Trim();
        }

        /// <summary>
        /// 转为字符串，null、DBNull或空串返回默认值。
        /// </summary>
        public static string TryStr(object o, string def)
        {
            string s = TryStr(o);
            return s.Length == 0 ? def : s;
        }

        /// <summary>
        /// 取字符串的第一个字符，空串返回'\0'。
        /// </summary>
        public static char TryChar(string s)
        {
            return string.IsNullOrEmpty(s) ? '\0' : s[0];
        }

        /// <summary>
        /// 转为decimal，null、DBNull或格式不对返回0。
        /// </summary>
        public static decimal TryDec(object o)
        {
            decimal d;
            // NumberStyles.Any with the invariant culture accepts signs, thousands separators and
            // exponents. " 1,234.50 " gives 1234.50, while "abc" or an empty string gives 0.
            if (decimal.TryParse(TryStr(o), NumberStyles.Any, CultureInfo.InvariantCulture, out d))
            {
                return d;
            }
            return 0;
        }
    }
}
