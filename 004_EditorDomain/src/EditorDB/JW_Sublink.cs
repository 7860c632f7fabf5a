namespace Editor.Domain.EditorDB
{
    /// <summary>
    /// 子链表：表名与列名
    /// </summary>
    public static class JW_Sublink
    {
        public const string TableName = "JW_Sublink";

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
        public const string DescUrl = "DescUrl";
        public const string DescUrlBak = "DescUrlBak";
        public const string Desc = "Desc";
        public const string DescBak = "DescBak";
        public const string Position = "Position";
        public const string PositionBak = "PositionBak";
        public const string DeviceType = "DeviceType";
        public const string DeviceTypeBak = "DeviceTypeBak";
        public const string Pause = "Pause";
        public const string PauseBak = "PauseBak";
        public const string Repeat = "Repeat";
        public const string RepeatBak = "RepeatBak";
        public const string SublinkCreateTime = "SublinkCreateTime";
        public const string LastUpdateTime = "LastUpdateTime";
        public const string DefTag = "DefTag";
        public const string UpdateTag = "UpdateTag";
    }
}
