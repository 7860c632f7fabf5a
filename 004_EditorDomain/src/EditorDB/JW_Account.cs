namespace Editor.Domain.EditorDB
{
    /// <summary>
    /// 账户表：表名与列名
    /// </summary>
    public static class JW_Account
    {
        public const string TableName = "JW_Account";

        public const string UUID = "UUID";
        public const string ID = "ID";
        public const string LocalStatus = "LocalStatus";
        public const string OnlineStatus = "OnlineStatus";
        public const string ChildStatus = "ChildStatus";
        public const string Tag = "Tag";
        public const string TagBak = "TagBak";
        public const string Budget = "Budget";
        public const string BudgetBak = "BudgetBak";
        public const string MvBudget = "MvBudget";
        public const string MvBudgetBak = "MvBudgetBak";
        public const string ExcludeIps = "ExcludeIps";
        public const string ExcludeIpsBak = "ExcludeIpsBak";
        public const string Name = "Name";
        public const string Email = "Email";
        public const string Category = "Category";
        public const string ComName = "ComName";
        public const string Industry1 = "Industry1";
        public const string Industry2 = "Industry2";
        public const string Balance = "Balance";
        public const string Resources = "Resources";
        public const string Domain = "Domain";
        public const string MobileDomain = "MobileDomain";
        public const string LastUpdateTime = "LastUpdateTime";
        public const string AllowDevice = "AllowDevice";
        public const string IsMedical = "IsMedical";
        public const string AppBudget = "AppBudget";
        public const string AppBudgetBak = "AppBudgetBak";
    }
}
