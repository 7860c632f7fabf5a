namespace Editor.Domain.EditorDB
{
    /// <summary>
    /// 表格视图中报表数据列的列名（查询结果中的别名，不是表的列）
    /// </summary>
    public static class DBName
    {
        public const string FN_RImpression = "RImpression";
        public const string FN_RClick = "RClick";
        public const string FN_RCost = "RCost";
        public const string FN_RCpc = "RCpc";
        public const string FN_RCtr = "RCtr";
    }
}
