/*
 * Rules for picking which duplicate keyword to delete. Keywords can be ranked by computer or
 * mobile quality, by bid, or by a report metric, or chosen by a preword/other match-type pair.
 * Values are implicit and run from 0 to 21, so inserting a member renumbers every later one.
 */
using Pro.Common;

namespace Editor.Domain.CommEnum
{
    public enum EDelRepeatKeywordType
    {
        [AttachBinderData("计算机质量度最低")]
        QualityLowest,
        [AttachBinderData("计算机质量度最高")]
        QualityHighest,

        /// <summary>
        /// Mobile counterparts of the two computer quality rules above, at values 2 and 3.
        /// </summary>
        [AttachBinderData("移动质量度最低")]
        MobileQualityLowest,
        [AttachBinderData("移动质量度最高")]
        MobileQualityHightest,

        /// <summary>
        /// Bid rules, at values 4 and 5.
        /// </summary>
        [AttachBinderData("出价最低")]
        PriceLowest,
        [AttachBinderData("出价最高")]
        PriceHighest,

        /// <summary>
        /// Report metric rules have only Lowest variants: impression, click, cost, CTR and CPC, at
        /// values 6 to 10.
        /// </summary>
        [AttachBinderData("展现最低")]
        RptImpressionLowest,
        [AttachBinderData("点击最低")]
        RptClickLowest,
        [AttachBinderData("消耗最低")]
        RptCostLowest,
        [AttachBinderData("点击率最低")]
        RptCtrLowest,
        [AttachBinderData("平均点击价格最低")]
        RptCpcLowest,
        // 按前置词的匹配方式去重（BKeyword.DeleteUrlWordReplace 的 SelectRepeatKeywords）
        [AttachBinderData("前置精确,其他通配")]
        PrewordAccOtherblurred,
        [AttachBinderData("前置通配,其他通配")]
        PrewordBlurredOtherblurred,
        [AttachBinderData("前置短尾,其他通配")]
        PrewordShorttailOtherblurred,
        [AttachBinderData("前置精确,其他精确")]
        PrewordAccOtherAcc,
        [AttachBinderData("前置通配,其他精确")]
        PrewordBlurredOtherAcc,
        [AttachBinderData("前置短尾,其他精确")]
        PrewordShorttailOtherAcc,
        /// <summary>
        /// The preword pairs run from 11 to 21, and the wide pairs follow the shorttail ones at 17
        /// to 21.
        /// </summary>
        [AttachBinderData("前置广泛,其他广泛")]
        PrewordWideOtherwide,
        [AttachBinderData("前置广泛,其他通配")]
        PrewordWideOtherblurred,
        [AttachBinderData("前置广泛,其他精确")]
        PrewordWideOtherAcc,
        [AttachBinderData("前置精确,其他广泛")]
        PrewordAccOtherwide,
        [AttachBinderData("前置通配,其他广泛")]
        PrewordBlurredOtherwide,
    }
}
