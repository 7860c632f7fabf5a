namespace Editor.Domain.EditorDB
{
    /// <summary>
    /// 列表表：表名与列名
    /// </summary>
    public static class JW_Lists
    {
        public const string TableName = "JW_Lists";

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
        public const string Text1 = "Text1";
        public const string Text1Bak = "Text1Bak";
        public const string Url1 = "Url1";
        public const string Url1Bak = "Url1Bak";
        public const string ClickTitle1 = "ClickTitle1";
        public const string ClickTitle1Bak = "ClickTitle1Bak";
        public const string Title2 = "Title2";
        public const string Title2Bak = "Title2Bak";
        public const string Description2 = "Description2";
        public const string Description2Bak = "Description2Bak";
        public const string Text2 = "Text2";
        public const string Text2Bak = "Text2Bak";
        public const string Url2 = "Url2";
        public const string Url2Bak = "Url2Bak";
        public const string ClickTitle2 = "ClickTitle2";
        public const string ClickTitle2Bak = "ClickTitle2Bak";
        public const string Title3 = "Title3";
        public const string Title3Bak = "Title3Bak";
        public const string Description3 = "Description3";
        public const string Description3Bak = "Description3Bak";
        public const string Text3 = "Text3";
        public const string Text3Bak = "Text3Bak";
        public const string Url3 = "Url3";
        public const string Url3Bak = "Url3Bak";
        public const string ClickTitle3 = "ClickTitle3";
        public const string ClickTitle3Bak = "ClickTitle3Bak";
        public const string Title4 = "Title4";
        public const string Title4Bak = "Title4Bak";
        public const string Description4 = "Description4";
        public const string Description4Bak = "Description4Bak";
        public const string Text4 = "Text4";
        public const string Text4Bak = "Text4Bak";
        public const string Url4 = "Url4";
        public const string Url4Bak = "Url4Bak";
        public const string ClickTitle4 = "ClickTitle4";
        public const string ClickTitle4Bak = "ClickTitle4Bak";
        public const string Title5 = "Title5";
        public const string Title5Bak = "Title5Bak";
        public const string Description5 = "Description5";
        public const string Description5Bak = "Description5Bak";
        public const string Text5 = "Text5";
        public const string Text5Bak = "Text5Bak";
        public const string Url5 = "Url5";
        public const string Url5Bak = "Url5Bak";
        public const string ClickTitle5 = "ClickTitle5";
        public const string ClickTitle5Bak = "ClickTitle5Bak";
        public const string Title6 = "Title6";
        public const string Title6Bak = "Title6Bak";
        public const string Description6 = "Description6";
        public const string Description6Bak = "Description6Bak";
        public const string Text6 = "Text6";
        public const string Text6Bak = "Text6Bak";
        public const string Url6 = "Url6";
        public const string Url6Bak = "Url6Bak";
        public const string ClickTitle6 = "ClickTitle6";
        public const string ClickTitle6Bak = "ClickTitle6Bak";
        public const string Cause = "Cause";
        public const string LastUpdateTime = "LastUpdateTime";
        // 列表的类型、要点、输入输出与最后修改人（BLists 的默认表头编辑与测试用语清除）
        public const string ListTypeName = "ListTypeName";
        public const string KeypointType = "KeypointType";
        public const string KeypointName = "KeypointName";
        public const string KeypointTags = "KeypointTags";
        public const string QualityStandard = "QualityStandard";
        public const string Label = "Label";
        public const string InputType = "InputType";
        public const string InputName = "InputName";
        public const string InputTags = "InputTags";
        public const string OutputType = "OutputType";
        public const string OutputTags = "OutputTags";
        public const string LastUpdateUser = "LastUpdateUser";
    }
}
