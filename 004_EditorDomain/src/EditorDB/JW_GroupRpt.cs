namespace Editor.Domain.EditorDB
{
    /// <summary>
    /// 单元报告：表名与列名
    /// </summary>
    public static class JW_GroupRpt
    {
        public const string TableName = "JW_GroupRpt";

        public const string ID = "ID";
        public const string ReportDate = "ReportDate";
        public const string DeviceType = "DeviceType";
        public const string Click = "Click";
        public const string Cost = "Cost";
        public const string Impression = "Impression";
        public const string Cpc = "Cpc";
        public const string Ctr = "Ctr";
        public const string LastUpdateTime = "LastUpdateTime";
    }
}
