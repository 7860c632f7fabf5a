namespace Editor.Application.Manager
{
    /// <summary>
    /// 关键词页的热键编号（HotkeyManager 按编号读 Setting\Hotkey.json；编号即成员名）
    /// </summary>
    public static class DictionaryKeys
    {
        public const string DLHT_KEY_WORD_SELECTALL = "DLHT_KEY_WORD_SELECTALL";
        public const string DLHT_KEY_WORD_ADD = "DLHT_KEY_WORD_ADD";
        public const string DLHT_KEY_WORD_DELETE = "DLHT_KEY_WORD_DELETE";
        public const string DLHT_KEY_WORD_RESTORE = "DLHT_KEY_WORD_RESTORE";
        public const string DLHT_KEY_WORD_COPY = "DLHT_KEY_WORD_COPY";
        public const string DLHT_KEY_WORD_PASTE = "DLHT_KEY_WORD_PASTE";
        public const string DLHT_KEY_WORD_CUT = "DLHT_KEY_WORD_CUT";
    }
}
