namespace Editor.Application.Manager
{
    /// <summary>
    /// 创意页的热键编号（HotkeyManager 按编号读 Setting\Hotkey.json；编号即成员名）
    /// </summary>
    public static class EListId
    {
        public const string IdeaNewId = "IdeaNewId";
        public const string IdeaCopyId = "IdeaCopyId";
        public const string IdeaPasteId = "IdeaPasteId";
        public const string IdeaDeleteId = "IdeaDeleteId";
        public const string IdeaRestoreId = "IdeaRestoreId";
        public const string IdeaCutId = "IdeaCutId";
        public const string IdeaSelectAllId = "IdeaSelectAllId";
    }
}
