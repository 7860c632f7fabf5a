using Editor.BLL.Factory;
using Editor.Domain.Common;
using System.Collections.Generic;
using System.Linq;

namespace Editor.Application.CheckRankWin
{
    /// <summary>
    /// 地域竞价管理：以 RegionFactory 的地域表提供地域代码项
    /// </summary>
    public static class RegionBiddingManager
    {
        /// <summary>
        /// 全部地域项（代码 0），列在 AllRegionList 的首位
        /// </summary>
        public static readonly MRegionCodeItem AllRegionItem = new MRegionCodeItem() { areacode = "0" };

        private static List<MRegionCodeItem> _allRegionList;

        public static List<MRegionCodeItem> AllRegionList
        {
            get
            {
                if (_allRegionList == null)
                {
                    List<MRegionCodeItem> _list = new List<MRegionCodeItem>() { AllRegionItem };
                    foreach (RegionItem _item in RegionFactory.GetAllRegion() ?? new List<RegionItem>())
                    {
                        _list.Add(new MRegionCodeItem()
                        {
                            areacode = _item.areacode.ToString(),
                            areaname = _item.areaname,
                            arealevel = _item.arealevel.ToString(),
                            parentareacode = _item.parentareacode.ToString()
                        });
                    }
                    _allRegionList = _list;
                }
                return _allRegionList;
            }
        }

        /// <summary>
        /// 取省份下的城市（每次返回新列表）
        /// </summary>
        public static List<MRegionCodeItem> GetCityRegions(string aCode)
        {
            return AllRegionList.Where(o => o != AllRegionItem && o.parentareacode == aCode).ToList();
        }

        public static MRegionCodeItem GetRegionItemByCode(string aCode)
        {
            return AllRegionList.FirstOrDefault(o => o.areacode == aCode);
        }
    }
}
