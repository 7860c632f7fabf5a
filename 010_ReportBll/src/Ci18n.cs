// The report side's text table (Ci18n.Langlanguage) is not part of the code base: each text is its own member name
// (README, "Left out or not working").

namespace Report.Bll
{
    /// <summary>
    /// 多语言文本
    /// </summary>
    public static class Ci18n
    {
        /// <summary>
        /// 文本表：返回成员名
        /// </summary>
        public static class Langlanguage
        {
            public static readonly string BLL_ReportDownload_GroupReport_DownloadError = nameof(BLL_ReportDownload_GroupReport_DownloadError);

            public static readonly string BLL_ReportDownload_GroupReport_GEC_PCError = nameof(BLL_ReportDownload_GroupReport_GEC_PCError);

            public static readonly string BLL_ReportDownload_GroupReport_GEC_MobileError = nameof(BLL_ReportDownload_GroupReport_GEC_MobileError);
        }
    }
}
