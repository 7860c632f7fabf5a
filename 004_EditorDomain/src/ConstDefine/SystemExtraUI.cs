namespace Editor.Domain.ConstDefine
{
    /// <summary>
    /// 下载进度消息的分类标题
    /// </summary>
    public static class SystemExtraUI
    {
        /// <summary>
        /// 下载图片库
        /// </summary>
        public const string DownloadImageKey = "下载图片库";

        /// <summary>
        /// 保存单元（合集）与图片的对应
        /// </summary>
        public const string DesignImageKey = "保存合集和图集映射关系";
    }
}
