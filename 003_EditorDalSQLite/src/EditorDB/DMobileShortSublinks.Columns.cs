namespace Editor.DalSQLite.EditorDB
{
    public partial class DMobileShortSublinks
    {
        /// <summary>
        /// 替换语句按名引用的列（值即列名，参数名为 @列名）
        /// </summary>
        private static class ColumnMobile
        {
            public const string TitleLevel = nameof(TitleLevel);
            public const string Depth = nameof(Depth);
            public const string TitleTag = nameof(TitleTag);
            public const string Editor = nameof(Editor);
            public const string Checker = nameof(Checker);
            public const string Content = nameof(Content);
            public const string NameCheck = nameof(NameCheck);
            public const string Category = nameof(Category);
            public const string AbstractTitle = nameof(AbstractTitle);
            public const string CoverTime = nameof(CoverTime);
        }

        /// <summary>
        /// 同上
        /// </summary>
        private static class Column
        {
            public const string CoverStatus = nameof(CoverStatus);
        }
    }
}
