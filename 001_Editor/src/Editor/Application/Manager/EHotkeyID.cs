namespace Editor.Application.Manager
{
    /// <summary>
    /// 编辑菜单的热键编号（HotkeyManager 按编号读 Setting\Hotkey.json；编号即成员名）
    /// </summary>
    public static class EHotkeyID
    {
        public const string EditMenu_Add = "EditMenu_Add";
        public const string EditMenu_Copy = "EditMenu_Copy";
        public const string EditMenu_Cut = "EditMenu_Cut";
        public const string EditMenu_Delete = "EditMenu_Delete";
        public const string EditMenu_Paste = "EditMenu_Paste";
        public const string EditMenu_Restore = "EditMenu_Restore";
        public const string EditMenu_SelectAll = "EditMenu_SelectAll";
    }
}
