/*
 * Search templates for filtering editor data, numbered 0 to 14 in declared order. They cover
 * advanced and custom templates, all data, unpublished local data, rows with errors, ideas without
 * wildcards, groups lacking keywords or ideas, and duplicate keywords within an account, a plan, a
 * group or a template.
 */
using Pro.Common;

namespace Editor.Domain.CommEnum
{
    public enum ETemplateSearch
    {
        [AttachBinderData("高级模板")]
        Advance,
        [AttachBinderData("全部数据")]
        All,
        [AttachBinderData("本地未发布的数据")]
        UnUpload,
        /// <summary>
        /// Like UnUpload, but its label also takes in rows whose children were changed.
        /// </summary>
        [AttachBinderData("本地未发布的数据(包含子级修改)")]
        UnUploadWithChild,
        [AttachBinderData("有错误的数据")]
        Error,
        [AttachBinderData("不含通配符的创意")]
        NoWildcards,
        /// <summary>
        /// The Effective variants look only at valid keywords or ideas, while the plain ones at 7
        /// and 9 look at all of them.
        /// </summary>
        [AttachBinderData("有效关键词为空的推广组")]
        EffectiveKeywordEmpty,
        [AttachBinderData("关键词为空的推广组")]
        KeywordEmpty,
        [AttachBinderData("有效创意为空的推广组")]
        EffectiveIdeaEmpty,
        [AttachBinderData("创意为空的推广组")]
        IdeaEmpty,
        [AttachBinderData("账户内重复的关键词")]
        KeywordRepeatAccount,
        [AttachBinderData("计划内重复的关键词")]
        KeywordRepeatPlan,
        [AttachBinderData("推广组内重复的关键词")]
        KeywordRepeatGroup,
        [AttachBinderData("模板-重复关键词")]
        KeywordRepeatTemplate,
        [AttachBinderData("自定义模板")]
        CustomTemplate

    }
}
