namespace Editor.Domain.CommEnum
{
    /// <summary>
    /// 添加数据类型
    /// </summary>
    public enum EBatchDataType
    {
        /// <summary>
        /// 推广计划添加
        /// </summary>
        [Pro.Common.AttachBinderData("推广计划新增")]
        PlanAdd,
        /// <summary>
        /// 推广组添加
        /// </summary>
        [Pro.Common.AttachBinderData("推广组新增")]
        GroupAdd,
        /// <summary>
        /// 推广组更新
        /// </summary>
        [Pro.Common.AttachBinderData("推广组更新")]
        GroupUpdate,
        /// <summary>
        /// 关键词添加
        /// </summary>
        [Pro.Common.AttachBinderData("关键词新增")]
        KeywordAdd,
        /// <summary>
        /// 关键词更新
        /// </summary>
        [Pro.Common.AttachBinderData("关键词更新")]
        KeywordUpdate,
        /// <summary>
        /// 创意添加
        /// </summary>
        [Pro.Common.AttachBinderData("推广创意新增")]
        IdeaAdd,
        /// <summary>
        /// 创意更新
        /// </summary>
        [Pro.Common.AttachBinderData("推广创意更新")]
        IdeaUpdate,
        /// <summary>
        /// 忽略或有错误
        /// </summary>
        [Pro.Common.AttachBinderData("忽略或有错误")]
        Ignore = 99
    }
}
