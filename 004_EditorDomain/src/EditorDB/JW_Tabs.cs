namespace Editor.Domain.EditorDB
{
    /// <summary>
    /// 关键词分组：表名与列名
    /// </summary>
    public static class JW_Tabs
    {
        public const string TableName = "JW_Tabs";

        public const string UUID = "UUID";
        public const string ID = "ID";
        public const string TabsName = "TabsName";
        public const string KeywordIDs = "KeywordIDs";
    }
}
