namespace Editor.Domain.EditorDB
{
    /// <summary>
    /// 表格视图中上级名称与报表数据列的列名（查询结果中的别名，不是表的列）
    /// </summary>
    public static class DBName
    {
        public const string FN_PName = "PName";
        public const string FN_PPause = "PPause";
        public const string FN_GName = "GName";
        public const string FN_GPause = "GPause";
        public const string FN_PPriceRatio = "PPriceRatio";
        public const string FN_GPrice = "GPrice";
        public const string FN_MobilePrice = "MobilePrice";
        public const string FN_RImpression = "RImpression";
        public const string FN_RClick = "RClick";
        public const string FN_RCost = "RCost";
        public const string FN_RCpc = "RCpc";
        public const string FN_RCtr = "RCtr";
        public const string FN_RAvgPosition = "RAvgPosition";
        public const string FN_RMobileAvgPosition = "RMobileAvgPosition";
    }
}
