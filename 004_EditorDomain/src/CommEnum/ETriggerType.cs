using Pro.Common;

namespace Editor.Domain.CommEnum
{
    /// <summary>
    /// 关键词触发类型
    /// </summary>
    public enum ETriggerType
    {
        /// <summary>
        /// Declaration order fixes the stored values; Broad is set explicitly to 3.
        /// </summary>
        [AttachBinderData("高级精确")]
        AdvancedExact,
        [AttachBinderData("精确")]
        Exact,

        [AttachBinderData("普通短语")]
        Phrase,

        [AttachBinderData("智能短语")]
        Phrase_intelligence,

        [AttachBinderData("广泛")]
        Broad = 3,

        /// <summary>
        /// 搜索词报告的触发来源
        /// </summary>
        SearchEngine,
        Compare,
        Browser,
        Other
    }
}
