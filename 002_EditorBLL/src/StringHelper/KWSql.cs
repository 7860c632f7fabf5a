using System.Collections.Generic;

namespace Editor.BLL.StringHelper
{
    /// <summary>
    /// SQL 文本片段
    /// </summary>
    public static class KWSql
    {
        /// <summary>
        /// 数字列表写成 IN 的列表文本：1,2,3；aBracket 时加括号 (1,2,3)
        /// </summary>
        public static string NumberSqlIn(IEnumerable<long> aValues, bool aBracket)
        {
            string _List = string.Join(",", aValues);
            return aBracket ? "(" + _List + ")" : _List;
        }
    }
}
