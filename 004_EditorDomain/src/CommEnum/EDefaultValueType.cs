namespace Editor.Domain.CommEnum
{
    /// <summary>
    /// 有默认值的字段
    /// </summary>
    public enum EDefaultValueType
    {
        /// <summary>
        /// 子链描述
        /// </summary>
        SublinkDName
    }
}
