using Editor.Domain.Common;
using Editor.Domain.SQL.Enum;
using Pro.ExControls.UserControls.Filter;
using System.Collections.Generic;
using System.Linq;

namespace Editor.Application.Center.Convert
{
    /// <summary>
    /// 表头筛选弹窗（FilterItem、FilterSign）与编辑器筛选（CommonControlItem、ESqlSearchSign）之间的转换
    /// </summary>
    public static class HeaderSearchFilterConvert
    {
        private static readonly Dictionary<FilterSign, ESqlSearchSign> Signs = new Dictionary<FilterSign, ESqlSearchSign>()
        {
            { FilterSign.Contain, ESqlSearchSign.Like },
            { FilterSign.Equal, ESqlSearchSign.Equal },
            { FilterSign.Greater, ESqlSearchSign.Greater },
            { FilterSign.Less, ESqlSearchSign.Lesser },
            { FilterSign.Between, ESqlSearchSign.BetweenAnd },
            { FilterSign.In, ESqlSearchSign.Contain },
        };

        public static List<CommonControlItem> HeaderItemToControlItem(IEnumerable<FilterItem> aItems)
        {
            return (aItems ?? new List<FilterItem>()).Select(aItem => aItem == null ? null : new CommonControlItem() { Text = aItem.Text, Value = aItem.Value }).ToList();
        }

        public static List<FilterItem> ControlItemToHeaderItem(IEnumerable<CommonControlItem> aItems)
        {
            return (aItems ?? new List<CommonControlItem>()).Select(aItem => new FilterItem() { Text = aItem.Text, Value = aItem.Value }).ToList();
        }

        public static ESqlSearchSign HeaderSignToSearchSign(FilterSign aSign)
        {
            return Signs[aSign];
        }

        /// <summary>
        /// 可在弹窗中表示的比较方式
        /// </summary>
        public static List<FilterSign> SearchSignToHeaderSign(IEnumerable<ESqlSearchSign> aSigns)
        {
            return aSigns.SelectMany(aSign => Signs.Where(aPair => aPair.Value == aSign).Select(aPair => aPair.Key)).ToList();
        }
    }
}
