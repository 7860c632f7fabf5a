using System.Text.RegularExpressions;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 编辑库的文字查找
    /// </summary>
    public static class EditorDBHelper
    {
        /// <summary>
        /// 带通配符（* 任意多个字符，? 一个字符）的查找文字转为正则表达式，其它字符按原样匹配
        /// </summary>
        public static string ReplaceWildcard(string aSearchText)
        {
            return Regex.Escape(aSearchText ?? string.Empty).Replace(@"\*", ".*").Replace(@"\?", ".");
        }
    }
}
