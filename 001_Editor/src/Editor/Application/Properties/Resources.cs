namespace Editor.Application.Properties
{
    /// <summary>
    /// 界面文本
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// 手动预览（追踪URL的首个模板）
        /// </summary>
        internal static string ManualPreview { get { return "手动预览"; } }

        /// <summary>
        /// 模板（追踪URL的编号模板名前缀）
        /// </summary>
        internal static string KeyTemplate { get { return "模板"; } }

        internal static string Message { get { return "提示"; } }

        internal static string SaveSuccess { get { return "保存成功"; } }

        internal static string SaveFailed { get { return "保存失败"; } }

        internal static string ExportFailed { get { return "导出失败"; } }
    }
}
