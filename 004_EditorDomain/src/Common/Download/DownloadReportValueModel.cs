namespace Editor.Domain.Common.Download
{
    /// <summary>
    /// 下载进度：当前步骤及其进度
    /// </summary>
    public class DownloadReportValueModel
    {
        public DownloadReportValueStep Step { get; set; }

        public double StepCurrentValue { get; set; }

        public double StepMaxValue { get; set; }
    }
}
