namespace Editor.Domain.EditorDB
{
    /// <summary>
    /// 计划表：表名与列名
    /// </summary>
    public static class JW_Plan
    {
        public const string TableName = "JW_Plan";

        public const string UUID = "UUID";
        public const string ID = "ID";
        public const string LocalStatus = "LocalStatus";
        public const string OnlineStatus = "OnlineStatus";
        public const string RepeatStatus = "RepeatStatus";
        public const string ConflictsStatus = "ConflictsStatus";
        public const string ChildStatus = "ChildStatus";
        public const string Tag = "Tag";
        public const string TagBak = "TagBak";
        public const string Pause = "Pause";
        public const string PauseBak = "PauseBak";
        public const string Repeat = "Repeat";
        public const string RepeatBak = "RepeatBak";
        public const string Name = "Name";
        public const string NameBak = "NameBak";
        public const string PinYin = "PinYin";
        public const string PinYinBak = "PinYinBak";
        public const string Budget = "Budget";
        public const string BudgetBak = "BudgetBak";
        public const string Regions = "Regions";
        public const string RegionsBak = "RegionsBak";
        public const string SearchIntention = "SearchIntention";
        public const string SearchIntentionBak = "SearchIntentionBak";
        public const string Precise = "Precise";
        public const string PreciseBak = "PreciseBak";
        public const string Schedule = "Schedule";
        public const string ScheduleBak = "ScheduleBak";
        public const string StartDate = "StartDate";
        public const string StartDateBak = "StartDateBak";
        public const string EndDate = "EndDate";
        public const string EndDateBak = "EndDateBak";
        public const string ExtendAdType = "ExtendAdType";
        public const string ExtendAdTypeBak = "ExtendAdTypeBak";
        public const string PriceRatio = "PriceRatio";
        public const string PriceRatioBak = "PriceRatioBak";
        public const string Negative = "Negative";
        public const string NegativeBak = "NegativeBak";
        public const string ExactNegative = "ExactNegative";
        public const string ExactNegativeBak = "ExactNegativeBak";
        public const string NegativeCount = "NegativeCount";
        public const string ExactNegativeCount = "ExactNegativeCount";
        public const string DeviceType = "DeviceType";
        public const string DeviceTypeBak = "DeviceTypeBak";
        public const string LastUpdateTime = "LastUpdateTime";
        // 黑样本联动（BPhone.ConflictValid）：黑白状态、比率、黑样本标记、登记的操作员
        public const string Blank = "Blank";
        public const string Rate = "Rate";
        public const string BadSample = "BadSample";
        public const string RegisterOperator = "RegisterOperator";

        // 另一套表结构的默认值标记列：BPlan.UpdateDefaultTag 的给定 SQL 用它们，本模板没有这些列。
        // 不是常量，DBasic 不把它们当作本表的列
        public static readonly string DefaultRegion = "DefaultRegion";
        public static readonly string DefaultSchedule = "DefaultSchedule";
        public static readonly string DefaultDevice = "DefaultDevice";
        // 同上：BPlan.GetSchedule 所读的时段类型列
        public static readonly string ScheduleType = "ScheduleType";
    }
}
