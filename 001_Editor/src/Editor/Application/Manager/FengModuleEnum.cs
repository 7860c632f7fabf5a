namespace Editor.Application.Manager
{
    /// <summary>
    /// 列表页的快捷键编号（HotkeyManager 的设置文件按编号的名称给键）
    /// </summary>
    public enum FengModuleEnum
    {
        LISTS_ACTION,
        LISTS_DELETE,
        LISTS_RESTORE,
        LISTS_COPY,
        LISTS_SELECTALL,
        LISTS_PASTE,
        LISTS_CUT
    }
}
