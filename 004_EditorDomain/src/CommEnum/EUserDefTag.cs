namespace Editor.Domain.CommEnum
{
    /// <summary>
    /// 默认值标识：仍为默认值、用户新填、覆盖了已删除的同名行
    /// </summary>
    public enum EUserDefTag
    {
        Default = 0,
        New = 1,
        Cover = 2
    }
}
