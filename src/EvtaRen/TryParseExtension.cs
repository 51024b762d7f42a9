/*
 * Converts with Convert.ChangeType using the invariant culture. Null, or any exception, gives
 * false and the default value.
 */
using System;
using System.Globalization;

namespace EvtaRen
{
    public static class TryParseExtension
    {
        //字符串或数字转成 int / long / string，失败返回 false 和默认值
        public static bool TryParse<T>(this object value, out T result)
        {
            result = default(T);
            if (value == null) return false;
            try
            {
                // For example, "12" as int gives 12, while "1.5" as int throws inside and returns
                // false and 0.
                result = (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
