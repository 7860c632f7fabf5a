namespace Editor.Domain.Common.Export
{
    /// <summary>
    /// 导出到剪贴板的列分隔符（同计划、单元的剪贴板导出）
    /// </summary>
    public static class ConstHelper
    {
        public const char ColumnSplitChar = ',';
    }
}
