namespace Report.ExControls.Controls.Date
{
    /// <summary>
    /// 时间选择框日期类型
    /// </summary>
    public enum EReportDate
    {
        /// <summary>
        /// First member, so it is 0 and the default for an unset EReportDate; later members number
        /// upward in declaration order, so reordering or inserting shifts their values.
        /// </summary>
        None,
        /// <summary>
        /// 今天
        /// </summary>
        Today,
        /// <summary>
        /// 昨天
        /// </summary>
        Yesterday,
        /// <summary>
        /// 本周
        /// </summary>
        CurrentWeek,
        /// <summary>
        /// 上周
        /// </summary>
        PreWeek,
        /// <summary>
        /// 近7天
        /// </summary>
        SevenDays,
        /// <summary>
        /// 本月
        /// </summary>
        CurrentMonth,
        /// <summary>
        /// 上月
        /// </summary>
        PreMonth,
        /// <summary>
        /// 近30天
        /// </summary>
        ThirtyDays,
        /// <summary>
        /// 自定义
        /// </summary>
        UserSelf
    }
}
