namespace Editor.Domain.Common
{
    /// <summary>
    /// 计划投放时段的类型（BPlan.GetSchedule 按它取时段）
    /// </summary>
    public enum EPlanScheduleType
    {
        /// <summary>
        /// 全天
        /// </summary>
        Fullday,
        /// <summary>
        /// 按周
        /// </summary>
        Weekly,
        /// <summary>
        /// 按周分时段
        /// </summary>
        WeeklyTime,
        /// <summary>
        /// 按小时
        /// </summary>
        Hourly
    }
}
