namespace Editor.Domain.Common
{
    /// <summary>
    /// 地域项：地域代码、名称、级别与上级地域代码
    /// </summary>
    public class RegionItem
    {
        public long areacode { get; set; }

        public string areaname { get; set; }

        public long arealevel { get; set; }

        public long parentareacode { get; set; }
    }
}
