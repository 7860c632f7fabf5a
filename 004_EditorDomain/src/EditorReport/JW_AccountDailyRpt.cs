namespace Editor.Domain.EditorReport
{
    /// <summary>
    /// 账户日报告：表名与列名
    /// </summary>
    public static class JW_AccountDailyRpt
    {
        public const string TableName = "JW_AccountDailyRpt";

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
