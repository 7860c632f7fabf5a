namespace Editor.Domain.Common.Download
{
    /// <summary>
    /// 要下载的文件：地址、MD5 与大小
    /// </summary>
    public class DownloadFileInfo
    {
        public string fileMd5 { get; set; }

        public string filePath { get; set; }

        public long fileSize { get; set; }
    }

    /// <summary>
    /// 下载文件的进度回调信息
    /// </summary>
    public class DownloadCallbackInfo
    {
        public DownloadFileInfo FileInfo { get; set; }

        /// <summary>
        /// 已下载字节数
        /// </summary>
        public long DownloadByteSize { get; set; }
    }
}
