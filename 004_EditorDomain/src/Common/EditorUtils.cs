namespace Editor.Domain.Common
{
    /// <summary>
    /// 编辑器的小工具
    /// </summary>
    public static class EditorUtils
    {
        /// <summary>
        /// 是否本地新建（尚未上传、没有线上 ID）的行：新增时 ID 置 0
        /// </summary>
        public static bool IsLocalId(long aID)
        {
            return aID <= 0;
        }
    }
}
