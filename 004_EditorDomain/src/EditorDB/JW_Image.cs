namespace Editor.Domain.EditorDB
{
    /// <summary>
    /// 图片库表：表名与列名
    /// </summary>
    public static class JW_Image
    {
        public const string TableName = "JW_Image";

        public const string ID = "ID";
        public const string Type = "Type";
        public const string OnlineStatus = "OnlineStatus";
        public const string UpdateTIme = "UpdateTIme";
    }
}
