// The region report's hidden-string lookups (Name._NNNNN, Name.Default). The table behind them is not part of the
// code base and is not rebuilt: each member holds its own number (or name) as text (README, "Left out or not working").

namespace Report.Bll.ReportDownload
{
    /// <summary>
    /// 地域报告的字符串表
    /// </summary>
    public static class Name
    {
        public static readonly string Default = nameof(Default);

        public static readonly string _28208 = "28208";

        public static readonly string _28209 = "28209";

        public static readonly string _28210 = "28210";

        public static readonly string _28211 = "28211";
    }
}
