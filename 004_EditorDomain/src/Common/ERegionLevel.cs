namespace Editor.Domain.Common
{
    /// <summary>
    /// 地域级别（RegionItem.arealevel）：大区为 0，其下为省
    /// </summary>
    public enum ERegionLevel
    {
        Area = 0,
        Province = 1
    }
}
