namespace Editor.Domain.ConstName.Table
{
    /// <summary>
    /// 批量编辑文本的列键（BatchColumnSource 的各列）
    /// </summary>
    public static class JW_WeightHistory
    {
        public const string ACCOUNT = "ACCOUNT";
        public const string PlanName = "PlanName";
        public const string PLANNAME = "PLANNAME";
        public const string AdgroupName = "AdgroupName";
        public const string ADGROUPNAME = "ADGROUPNAME";
        public const string ADCREATIVE_ID = "ADCREATIVE_ID";
        public const string ADCLASSS = "ADCLASSS";
        public const string TITLE = "TITLE";
        public const string DESCRIPTION = "DESCRIPTION";
        public const string PURPOSEURL = "PURPOSEURL";
        public const string MOBILEPURPOSEURL = "MOBILEPURPOSEURL";
        public const string SHOWURL = "SHOWURL";
        public const string PHRASE = "PHRASE";
        public const string WRITEPID = "WRITEPID";
    }
}

namespace Editor.Domain.ConstName
{
    /// <summary>
    /// 账户列标题
    /// </summary>
    public static class AccountStr
    {
        public const string SouArae = "账户";
    }

    /// <summary>
    /// 推广组列标题
    /// </summary>
    public static class AdgroupStr
    {
        public const string AdgroupName = "推广组";
    }

    /// <summary>
    /// 创意列标题
    /// </summary>
    public static class AdideaStr
    {
        public const string Adclasss = "创意类型";
        public const string Title = "标题";
        public const string Description = "描述";
        public const string Purposeurl = "访问URL";
        public const string Mobilepurposeurl = "移动访问URL";
        public const string Showurl = "显示URL";
    }
}
