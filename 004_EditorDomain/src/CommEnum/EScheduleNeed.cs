namespace Editor.Domain.CommEnum
{
    /// <summary>
    /// 取投放时段时要的形式：时段数组，或按周的时段数组
    /// </summary>
    public enum EScheduleNeed
    {
        ScheduleArray,
        WeeklyTimeArray
    }
}
