namespace Editor.Domain.EditorReport
{
    /// <summary>
    /// 地域报告：表名与列名
    /// </summary>
    public static class JW_RegionRpt
    {
        public const string TableName = "JW_RegionRpt";

        public const string ReportDate = "ReportDate";
        public const string DeviceType = "DeviceType";
        public const string RegionID = "RegionID";
        public const string PlanID = "PlanID";
        public const string PlanName = "PlanName";
        public const string GroupID = "GroupID";
        public const string GroupName = "GroupName";
        public const string Click = "Click";
        public const string Cost = "Cost";
        public const string Impression = "Impression";
        public const string Cpc = "Cpc";
        public const string Ctr = "Ctr";
        public const string LastUpdateTime = "LastUpdateTime";
    }
}
