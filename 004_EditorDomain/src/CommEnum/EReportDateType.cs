using Pro.Common;

namespace Editor.Domain.CommEnum
{
    /// <summary>
    /// Report period. None=0 means no period chosen. The rest follow implicitly from 1 up to
    /// Custom=10, so inserting a member renumbers the later ones. Custom requires explicit start
    /// and end dates.
    /// </summary>
    public enum EReportDateType
    {
        /// <summary>
        /// 无
        /// </summary>
        [AttachBinderData("无")]
        None = 0,

        /// <summary>
        /// 今天
        /// </summary>
        [AttachBinderData("今天")]
        Today,

        /// <summary>
        /// 昨天
        /// </summary>
        [AttachBinderData("昨天")]
        Yesterday,

        /// <summary>
        /// 最近三天
        /// </summary>
        [AttachBinderData("最近三天")]
        LastThreeDay,

        /// <summary>
        /// 最近七天
        /// </summary>
        [AttachBinderData("最近七天")]
        LastSevenDay,
        /// <summary>
        /// 最近30天
        /// </summary>
        [AttachBinderData("最近三十天")]
        LastThirtyDay,

        /// <summary>
        /// 本周
        /// </summary>
        [AttachBinderData("本周")]
        CurrentWeek,

        /// <summary>
        /// 本月
        /// </summary>
        [AttachBinderData("本月")]
        CurrentMonth,

        /// <summary>
        /// 上周
        /// </summary>
        [AttachBinderData("上周")]
        LastWeek,

        /// <summary>
        /// 上月
        /// </summary>
        [AttachBinderData("上月")]
        LastMonth,

        /// <summary>
        /// 自定义
        /// </summary>
        [AttachBinderData("自定义")]
        Custom
    }
}
