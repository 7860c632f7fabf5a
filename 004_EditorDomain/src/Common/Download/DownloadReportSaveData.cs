namespace Editor.Domain.Common.Download
{
    /// <summary>
    /// 写入数据的统计
    /// </summary>
    public class DownloadReportSaveData
    {
        public string Name { get; set; }

        public int Count { get; set; }
    }
}
