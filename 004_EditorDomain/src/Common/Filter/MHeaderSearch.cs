using System.Collections.Generic;
using Editor.Domain.CommEnum;
using Editor.Domain.SQL.Enum;

namespace Editor.Domain.Common.Filter
{
    /// <summary>
    /// 一个表头筛选：显示的条件文本与其筛选项
    /// </summary>
    public class MHeaderSearch
    {
        /// <summary>
        /// 筛选键（列名）
        /// </summary>
        public string Uuid { get; set; }

        /// <summary>
        /// 显示的条件文本
        /// </summary>
        public string Name { get; set; }

        public List<MHeaderSearchItem> SearchItems { get; set; }
    }

    /// <summary>
    /// 表头筛选项：一列的比较方式与所选值
    /// </summary>
    public class MHeaderSearchItem
    {
        /// <summary>
        /// 列所在的表（联合列、报表列为空）
        /// </summary>
        public string TableName { get; set; }

        /// <summary>
        /// 列名
        /// </summary>
        public string SearchName { get; set; }

        /// <summary>
        /// 数据类型
        /// </summary>
        public EDataType SearchType { get; set; }

        public ESqlSearchSign SearchSign { get; set; }

        public List<object> ValueList { get; set; }

        public List<string> TextList { get; set; }
    }
}
