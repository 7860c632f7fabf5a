using System.Windows.Media;

namespace Editor.Domain.Common.Download
{
    /// <summary>
    /// 下载过程的一条消息
    /// </summary>
    public class DownloadReportDetailItemModel
    {
        public string Title { get; set; }

        public string Content { get; set; }

        public string Desc { get; set; }

        public SolidColorBrush TextColor { get; set; }
    }
}
