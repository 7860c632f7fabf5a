namespace Report.Model.Common
{
    /// <summary>
    /// 报告表的公共列名与报告请求的日期格式
    /// </summary>
    public static class ReportDataConfigKeys
    {
        /// <summary>
        /// 报告日期列
        /// </summary>
        public const string RDATE = "RDate";

        /// <summary>
        /// 设备类型列（1 PC，2 移动）
        /// </summary>
        public const string RTYPE = "RType";

        /// <summary>
        /// 报告请求的日期格式
        /// </summary>
        public const string DATE_FORMAT_HandleData = Pro.Common.MyTools.FormatData;
    }
}
