namespace Editor.Domain.EditorDB
{
    /// <summary>
    /// 创意表：表名与列名
    /// </summary>
    public static class JW_Idea
    {
        public const string TableName = "JW_Idea";

        public const string UUID = "UUID";
        public const string ID = "ID";
        public const string PlanUUID = "PlanUUID";
        public const string PlanID = "PlanID";
        public const string GroupUUID = "GroupUUID";
        public const string GroupID = "GroupID";
        public const string ConflictsStatus = "ConflictsStatus";
        public const string RepeatStatus = "RepeatStatus";
        public const string OnlineStatus = "OnlineStatus";
        public const string MobileOnlineStatus = "MobileOnlineStatus";
        public const string LocalStatus = "LocalStatus";
        public const string Tag = "Tag";
        public const string TagBak = "TagBak";
        public const string Title = "Title";
        public const string TitleBak = "TitleBak";
        public const string Desc1 = "Desc1";
        public const string Desc1Bak = "Desc1Bak";
        public const string Desc2 = "Desc2";
        public const string Desc2Bak = "Desc2Bak";
        public const string MobileVisitUrl = "MobileVisitUrl";
        public const string MobileVisitUrlBak = "MobileVisitUrlBak";
        public const string VisitUrl = "VisitUrl";
        public const string VisitUrlBak = "VisitUrlBak";
        public const string MobileShowUrl = "MobileShowUrl";
        public const string MobileShowUrlBak = "MobileShowUrlBak";
        public const string ShowUrl = "ShowUrl";
        public const string ShowUrlBak = "ShowUrlBak";
        public const string Pause = "Pause";
        public const string PauseBak = "PauseBak";
        public const string Repeat = "Repeat";
        public const string RepeatBak = "RepeatBak";
        public const string LastUpdateTime = "LastUpdateTime";
        public const string IsMedical = "IsMedical";
        public const string IsMedicalBak = "IsMedicalBak";
        public const string SrcUUID = "SrcUUID";
    }
}
