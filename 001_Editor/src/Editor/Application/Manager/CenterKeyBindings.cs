namespace Editor.Application.Manager
{
    /// <summary>
    /// 子链页的热键编号（HotkeyManager 按编号读 Setting\Hotkey.json；编号即成员名）
    /// </summary>
    public static class CenterKeyBindings
    {
        public const string CreateSublink = "CreateSublink";
        public const string DownLoadSublink = "DownLoadSublink";
        public const string UploadSublink = "UploadSublink";
        public const string ExportSublink = "ExportSublink";
        public const string DeleteSublink = "DeleteSublink";
        public const string DeleteDownSublink = "DeleteDownSublink";
        public const string CopySublink = "CopySublink";
    }
}
