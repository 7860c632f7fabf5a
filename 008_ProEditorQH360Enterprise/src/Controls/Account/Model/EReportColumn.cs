using Pro.Common;

namespace Pro.EditorQH360Enterprise.Controls.Account.Model
{
    /// <summary>
    /// 显示列
    /// </summary>
    public enum EReportColumn
    {
        /// <summary>
        /// 消耗
        /// </summary>
        [AttachBinderData("消耗")]
        Cost=0,

        /// <summary>
        /// 点击
        /// </summary>
        [AttachBinderData("点击")]
        Click = 1,

        /// <summary>
        /// 展示
        /// </summary>
        [AttachBinderData("展示")]
        Impression = 2,

        /// <summary>
        /// 点击均价
        /// </summary>
        [AttachBinderData("点击均价")]
        Cpc = 3,

        /// <summary>
        /// 点击率
        /// </summary>
        [AttachBinderData("点击率")]
        Ctr = 4,
    }
}
