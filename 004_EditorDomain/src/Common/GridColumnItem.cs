using Editor.Domain.SQL.Model;

namespace Editor.Domain.Common
{
    /// <summary>
    /// 表格的一列：表头文字与它的列（计划表格的表头筛选、排序按它找列）
    /// </summary>
    public class GridColumnItem
    {
        public string FieldHeader { get; set; }

        public SqlColumn SqlColumn { get; set; }

        public GridColumnItem(string aFieldHeader, string aColumnName, string aTableName)
        {
            this.FieldHeader = aFieldHeader;
            this.SqlColumn = new SqlColumn(aColumnName, aTableName);
        }
    }
}
