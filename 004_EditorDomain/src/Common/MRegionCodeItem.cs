using System.Collections.Generic;

namespace Editor.Domain.Common
{
    /// <summary>
    /// 地域代码项：地域代码、名称、级别与上级地域代码（文本形式）
    /// </summary>
    public class MRegionCodeItem
    {
        public string areacode { get; set; }

        public string areaname { get; set; }

        public string arealevel { get; set; }

        public string parentareacode { get; set; }
    }

    /// <summary>
    /// 省份项：省份及其城市
    /// </summary>
    public class MRegionProvinceItem
    {
        public MRegionCodeItem ProvinceItem { get; set; }

        public List<MRegionCodeItem> CityItems { get; set; }
    }
}
