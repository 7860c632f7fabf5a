namespace Editor.Domain.CommEnum
{
    /// <summary>
    /// 修改标记：Redundancy 表示该行已记过一次修改（标签与时间不再重写）
    /// </summary>
    public enum ERetUpdateTag
    {
        None = 0,
        Redundancy = 1
    }
}
