namespace Report.MainReport.NoticeWindow
{
    /// <summary>
    /// 不足类型
    /// </summary>
    public enum NotEnoughType
    {
        /// <summary>
        /// 未购买
        /// </summary>
        NotPurchased,

        /// <summary>
        /// 已过期
        /// </summary>
        Expired,

        /// <summary>
        /// 即将过期
        /// </summary>
        Left7Days,

        /// <summary>
        /// 使用时间过早
        /// </summary>
        NotOpen
    }
}
