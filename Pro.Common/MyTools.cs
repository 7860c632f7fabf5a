using System;

namespace Pro.Common
{
    /// <summary>
    /// 常用小工具
    /// </summary>
    public static class MyTools
    {
        /// <summary>
        /// 新的 Guid 字符串
        /// </summary>
        public static string NewGuid()
        {
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// 当前时间
        /// </summary>
        public static DateTime CurrentDateTime()
        {
            return DateTime.Now;
        }
    }
}
