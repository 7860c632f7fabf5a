using System;
using System.Globalization;

namespace Pro.Common
{
    /// <summary>
    /// 数据库值转换：空值（null、DBNull）与转换失败都得类型的默认值
    /// </summary>
    public static class MyConvert
    {
        public static long ToLong(this object aValue)
        {
            try { return IsNull(aValue) ? 0L : Convert.ToInt64(aValue); }
            catch (FormatException) { return 0L; }
        }

        public static int ToInt(object aValue)
        {
            try { return IsNull(aValue) ? 0 : Convert.ToInt32(aValue); }
            catch (FormatException) { return 0; }
        }

        public static short ToShort(object aValue)
        {
            try { return IsNull(aValue) ? (short)0 : Convert.ToInt16(aValue); }
            catch (FormatException) { return 0; }
        }

        public static double ToDouble(object aValue)
        {
            try { return IsNull(aValue) ? 0d : Convert.ToDouble(aValue); }
            catch (FormatException) { return 0d; }
        }

        public static DateTime ToDateTime(object aValue)
        {
            try { return IsNull(aValue) ? DateTime.MinValue : Convert.ToDateTime(aValue); }
            catch (FormatException) { return DateTime.MinValue; }
        }

        /// <summary>
        /// 按格式转换日期：值已是日期时原样返回；格式为空时按通常的日期文本转换
        /// </summary>
        public static DateTime ToDateTime(object aValue, string aFormat)
        {
            if (aValue is DateTime || string.IsNullOrEmpty(aFormat))
            {
                return ToDateTime(aValue);
            }
            DateTime _Date;
            return IsNull(aValue) || !DateTime.TryParseExact(aValue.ToString(), aFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out _Date) ? DateTime.MinValue : _Date;
        }

        public static string ToStr(object aValue)
        {
            return IsNull(aValue) ? null : aValue.ToString();
        }

        private static bool IsNull(object aValue)
        {
            return aValue == null || aValue == DBNull.Value;
        }
    }
}
