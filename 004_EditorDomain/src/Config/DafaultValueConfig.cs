namespace Editor.Domain.Config
{
    /// <summary>
    /// 默认值：常用投放时段（计划 Schedule 列的 JSON 文本）及其哈希值，
    /// 哈希值在本进程中由文本算出，与 string.GetHashCode() 比较
    /// </summary>
    public static class DafaultValueConfig
    {
        public const string ScheduleAll = @"[{""week"":1,""hour"":[1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1]},{""week"":2,""hour"":[1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1]},{""week"":3,""hour"":[1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1]},{""week"":4,""hour"":[1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1]},{""week"":5,""hour"":[1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1]},{""week"":6,""hour"":[1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1]},{""week"":7,""hour"":[1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1]}]";
        public const string ScheduleWorkDay = @"[{""week"":1,""hour"":[1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1]},{""week"":2,""hour"":[1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1]},{""week"":3,""hour"":[1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1]},{""week"":4,""hour"":[1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1]},{""week"":5,""hour"":[1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1]},{""week"":6,""hour"":[0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0]},{""week"":7,""hour"":[0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0]}]";
        public const string ScheduleWeekend = @"[{""week"":1,""hour"":[0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0]},{""week"":2,""hour"":[0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0]},{""week"":3,""hour"":[0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0]},{""week"":4,""hour"":[0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0]},{""week"":5,""hour"":[0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0]},{""week"":6,""hour"":[1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1]},{""week"":7,""hour"":[1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1]}]";
        public const string ScheduleNone = @"[{""week"":1,""hour"":[0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0]},{""week"":2,""hour"":[0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0]},{""week"":3,""hour"":[0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0]},{""week"":4,""hour"":[0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0]},{""week"":5,""hour"":[0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0]},{""week"":6,""hour"":[0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0]},{""week"":7,""hour"":[0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0]}]";

        public static readonly int ScheduleAllHashCode = ScheduleAll.GetHashCode();
        public static readonly int ScheduleWorkDayHashCode = ScheduleWorkDay.GetHashCode();
        public static readonly int ScheduleWeekendHashCode = ScheduleWeekend.GetHashCode();
        public static readonly int ScheduleNoneHashCode = ScheduleNone.GetHashCode();

        /// <summary>
        /// 地域：全部地域的代码（JSON 空列表）及其文本，未设置地域（空）的文本
        /// </summary>
        public const string AreaAllCode = "[]";
        public const string AreaAllText = "全部地域";
        public const string AreaNoneText = "未设置";

        /// <summary>
        /// 新计划的结束日期：不设结束日期（空日期）
        /// </summary>
        public static System.DateTime DafaultEndTime()
        {
            return System.DateTime.Parse(Pro.Common.MyTools.MinDate, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
