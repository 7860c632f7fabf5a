namespace Editor.Domain.EditorDB
{
    /// <summary>
    /// 电话表：表名与列名
    /// </summary>
    public static class JW_Phone
    {
        public const string TableName = "JW_Phone";

        public const string UUID = "UUID";
        public const string ID = "ID";
        public const string PlanUUID = "PlanUUID";
        public const string PlanID = "PlanID";
        public const string GroupUUID = "GroupUUID";
        public const string GroupID = "GroupID";
        public const string ConflictsStatus = "ConflictsStatus";
        public const string RepeatStatus = "RepeatStatus";
        public const string OnlineStatus = "OnlineStatus";
        public const string LocalStatus = "LocalStatus";
        public const string Tag = "Tag";
        public const string TagBak = "TagBak";
        public const string Num = "Num";
        public const string NumBak = "NumBak";
        public const string Pause = "Pause";
        public const string PauseBak = "PauseBak";
        public const string Repeat = "Repeat";
        public const string RepeatBak = "RepeatBak";
        public const string LastUpdateTime = "LastUpdateTime";
        // 黑样本联动（BPhone.ConflictValid）：是否黑样本、号码性质、操作员
        public const string Blank = "Blank";
        public const string TypeFlag = "TypeFlag";
        public const string Operator = "Operator";
    }
}
