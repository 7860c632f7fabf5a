namespace Editor.Domain.CommEnum
{
    /// <summary>
    /// 关键词去重时是否优先保留
    /// </summary>
    public enum EAnyprefer
    {
        FALSE,
        TRUE
    }
}
