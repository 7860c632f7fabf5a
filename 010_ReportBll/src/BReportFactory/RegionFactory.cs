using System.Collections.Generic;
using System.Linq;
using Editor.BLL.Factory;
using Editor.Domain.Common;

namespace Report.Bll.BReportFactory
{
    /// <summary>
    /// 报告用的省份代码表：编辑器地域表（RegionDataSource）的八大区下的省份，按其先后编号 1、2、3…（级别 1，上级为所在大区的代码）
    /// </summary>
    public static class RegionFactory
    {
        private static readonly Dictionary<string, RegionItem> mProvinceByName = Build();

        private static Dictionary<string, RegionItem> Build()
        {
            Dictionary<string, RegionItem> _Result = new Dictionary<string, RegionItem>();
            foreach (RegionItem _Area in RegionDataSource.AreaList)
            {
                foreach (string _Province in RegionDataSource.AreaProvinceDic[_Area.areaname].Where(aName => !_Result.ContainsKey(aName)))
                {
                    _Result[_Province] = new RegionItem() { areacode = _Result.Count + 1, areaname = _Province, arealevel = 1, parentareacode = _Area.areacode };
                }
            }
            return _Result;
        }

        /// <summary>
        /// 按省份名称取省份；不在表中时为 null
        /// </summary>
        public static RegionItem GetRegionByAreaName(string aName)
        {
            RegionItem _Item;
            return aName != null && mProvinceByName.TryGetValue(aName, out _Item) ? _Item : null;
        }
    }
}
