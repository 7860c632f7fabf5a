using System.Text.RegularExpressions;

namespace Editor.BLL.Extend
{
    /// <summary>
    /// 文字替换的扩展方法
    /// </summary>
    public static class StringExtend
    {
        /// <summary>
        /// 把 aSource 中的每处 aOld 替换为 aNew：aMatchCase 区分大小写，aMatchWord 只换整词；aSource 或 aOld 为空时原样返回
        /// </summary>
        public static string ReplaceData(this string aSource, string aOld, string aNew, bool aMatchCase, bool aMatchWord)
        {
            if (string.IsNullOrEmpty(aSource) || string.IsNullOrEmpty(aOld))
            {
                return aSource;
            }
            string _Pattern = aMatchWord ? @"\b" + Regex.Escape(aOld) + @"\b" : Regex.Escape(aOld);
            return Regex.Replace(aSource, _Pattern, (aNew ?? "").Replace("$", "$$"), aMatchCase ? RegexOptions.None : RegexOptions.IgnoreCase);
        }
    }
}
