namespace Editor.Domain.EditorDB
{
    /// <summary>
    /// 窗体表：表名与列名
    /// </summary>
    public static class JW_Windows
    {
        public const string TableName = "JW_Windows";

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
        public const string Pause = "Pause";
        public const string PauseBak = "PauseBak";
        public const string Repeat = "Repeat";
        public const string RepeatBak = "RepeatBak";
        public const string Title1 = "Title1";
        public const string Title1Bak = "Title1Bak";
        public const string Description1 = "Description1";
        public const string Description1Bak = "Description1Bak";
        public const string Url1 = "Url1";
        public const string Url1Bak = "Url1Bak";
        public const string Image1 = "Image1";
        public const string Image1Bak = "Image1Bak";
        public const string Title2 = "Title2";
        public const string Title2Bak = "Title2Bak";
        public const string Description2 = "Description2";
        public const string Description2Bak = "Description2Bak";
        public const string Url2 = "Url2";
        public const string Url2Bak = "Url2Bak";
        public const string Image2 = "Image2";
        public const string Image2Bak = "Image2Bak";
        public const string Title3 = "Title3";
        public const string Title3Bak = "Title3Bak";
        public const string Description3 = "Description3";
        public const string Description3Bak = "Description3Bak";
        public const string Url3 = "Url3";
        public const string Url3Bak = "Url3Bak";
        public const string Image3 = "Image3";
        public const string Image3Bak = "Image3Bak";
        public const string Title4 = "Title4";
        public const string Title4Bak = "Title4Bak";
        public const string Description4 = "Description4";
        public const string Description4Bak = "Description4Bak";
        public const string Url4 = "Url4";
        public const string Url4Bak = "Url4Bak";
        public const string Image4 = "Image4";
        public const string Image4Bak = "Image4Bak";
        public const string Cause = "Cause";
        public const string LastUpdateTime = "LastUpdateTime";
    }
}
