namespace Editor.Domain.EditorDB
{
    /// <summary>
    /// 单元表：表名与列名
    /// </summary>
    public static class JW_Group
    {
        public const string TableName = "JW_Group";

        public const string UUID = "UUID";
        public const string ID = "ID";
        public const string PlanUUID = "PlanUUID";
        public const string PlanID = "PlanID";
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
        public const string Price = "Price";
        public const string PriceBak = "PriceBak";
        public const string Negative = "Negative";
        public const string NegativeBak = "NegativeBak";
        public const string ExactNegative = "ExactNegative";
        public const string ExactNegativeBak = "ExactNegativeBak";
        public const string NegativeCount = "NegativeCount";
        public const string ExactNegativeCount = "ExactNegativeCount";
        public const string ImageIDs = "ImageIDs";
        public const string ImageCounts = "ImageCounts";
        public const string ImagePCCount = "ImagePCCount";
        public const string ImageMobileCount = "ImageMobileCount";
        public const string ImageSucced = "ImageSucced";
        public const string ImageFailed = "ImageFailed";
        public const string LastUpdateTime = "LastUpdateTime";
        // 黑样本联动（BPhone.ConflictValid）：黑样本标记、提交的操作员
        public const string BadSample = "BadSample";
        public const string Operator = "Operator";
    }
}
