namespace Editor.Application.Manager
{
    /// <summary>
    /// 橱窗页与长子链页的热键编号（HotkeyManager 按编号读 Setting\Hotkey.json；编号即成员名）
    /// </summary>
    public static class HotKey
    {
        public const string Windows_Copy = "Windows_Copy";
        public const string Windows_PasteGroup = "Windows_PasteGroup";
        public const string Windows_Base = "Windows_Base";
        public const string AccountUploadForSelected = "AccountUploadForSelected";
        public const string AccountDownloadForSelected = "AccountDownloadForSelected";
        public const string AccountUploadForLabel = "AccountUploadForLabel";
        public const string AccountUploadForLocalFile = "AccountUploadForLocalFile";
    }
}
