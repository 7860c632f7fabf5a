namespace Report.Model.CommEnum
{
    /// <summary>
    /// 数据库类型
    /// </summary>
    public enum EDBType
    {
        /// <summary>
        /// 报告数据库
        /// </summary>
        Report,
        /// <summary>
        /// 报告客户端的任务与文件（同一账户的报告数据库）
        /// </summary>
        ReportClientDB
    }
}

namespace Report.Model
{
    /// <summary>
    /// 设备类型（报告表的 RType）
    /// </summary>
    public enum DeviceType
    {
        All = 0,
        PC = 1,
        Mobile = 2
    }

    /// <summary>
    /// 出错的是报告数据还是页数
    /// </summary>
    public enum ReportOrCount
    {
        Report,
        Count
    }

    /// <summary>
    /// 日期格式
    /// </summary>
    public static class Format
    {
        public const string DateStr = "yyyy-MM-dd";

        public const string ShortDate = "yyyy-MM-dd";
    }
}
