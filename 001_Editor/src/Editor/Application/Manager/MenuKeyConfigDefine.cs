namespace Editor.Application.Manager
{
    /// <summary>
    /// 蹊径页的快捷键编号（HotkeyManager 的设置文件按编号给键）
    /// </summary>
    public static class MenuKeyConfigDefine
    {
        public const string Guides_Stop = "Guides_Stop";

        public const string Guides_Start = "Guides_Start";

        public const string Guides_Pause = "Guides_Pause";

        public const string Guides_Delete = "Guides_Delete";

        public const string Guides_Copy = "Guides_Copy";

        public const string Guides_PasteTo = "Guides_PasteTo";

        public const string Guides_Paste = "Guides_Paste";
    }

    /// <summary>
    /// 蹊径页过滤条件的显示格式（产品的文字不在代码中：每个格式是其名称）
    /// </summary>
    public static class StringKeyConfig
    {
        public const string FilterDisplay_1 = nameof(FilterDisplay_1);

        public const string FilterDisplay_2 = nameof(FilterDisplay_2);

        public const string FilterDisplay_3 = nameof(FilterDisplay_3);

        public const string FilterDisplay_5 = nameof(FilterDisplay_5);
    }

    /// <summary>
    /// 常用的分隔字符
    /// </summary>
    public static class StringConfig
    {
        public const string Space = " ";
    }
}
