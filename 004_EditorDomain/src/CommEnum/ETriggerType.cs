using Pro.Common;

namespace Editor.Domain.CommEnum
{
    /// <summary>
    /// 关键词触发类型
    /// </summary>
    public enum ETriggerType
    {
        /// <summary>
        /// Broad is 3 and Phrase_intelligence 4, as in EMatchType.
        /// </summary>
        [AttachBinderData("高级精确")]
        AdvancedExact,
        [AttachBinderData("精确")]
        Exact,

        [AttachBinderData("普通短语")]
        Phrase,

        [AttachBinderData("智能短语")]
        Phrase_intelligence = 4,

        [AttachBinderData("广泛")]
        Broad = 3,

        /// <summary>
        /// 搜索词报告的触发来源
        /// </summary>
        SearchEngine = 5,
        Compare,
        Browser,
        Other
    }
}
