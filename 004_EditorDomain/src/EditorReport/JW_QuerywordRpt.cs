namespace Editor.Domain.EditorReport
{
    /// <summary>
    /// 搜索词报告：表名与列名
    /// </summary>
    public static class JW_QuerywordRpt
    {
        public const string TableName = "JW_QuerywordRpt";

        public const string ReportDate = "ReportDate";
        public const string DeviceType = "DeviceType";
        public const string PlanID = "PlanID";
        public const string PlanName = "PlanName";
        public const string GroupID = "GroupID";
        public const string GroupName = "GroupName";
        public const string IdeaID = "IdeaID";
        public const string IdeaTitle = "IdeaTitle";
        public const string Keyword = "Keyword";
        public const string Queryword = "Queryword";
        public const string TriggerType = "TriggerType";
        public const string Click = "Click";
        public const string Cost = "Cost";
        public const string Impression = "Impression";
        public const string Cpc = "Cpc";
        public const string Ctr = "Ctr";
        public const string LastUpdateTime = "LastUpdateTime";
    }
}
