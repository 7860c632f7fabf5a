using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
using Pro.Common;

namespace Editor.BLL.ImportExport.Import
{
    /// <summary>
    /// 360 CSV 导入的单元格解析：把导出写出的文字（枚举的显示文字、数字、日期、地域名、否定词）转回列值
    /// </summary>
    public class CsvImportHelperQH360
    {
        private static readonly char[] mSplitChars = new char[] { '\0', ',', '，', ';', '；', '\n', '|' };

        /// <summary>
        /// 启用/暂停：枚举的显示文字或名称
        /// </summary>
        public bool IsPause(string aData, out EPause aPause)
        {
            return TryGetEnum(aData, out aPause);
        }

        /// <summary>
        /// 匹配方式：枚举的显示文字或名称
        /// </summary>
        public bool GetMatchType(string aData, out EMatchType aMatchType)
        {
            return TryGetEnum(aData, out aMatchType);
        }

        public bool IsBudget(string aData, out double aBudget)
        {
            return IsDouble(aData, out aBudget);
        }

        public bool IsPriceRatio(string aData, out double aPriceRatio)
        {
            return IsDouble(aData, out aPriceRatio);
        }

        public bool IsPrice(string aData, out double aPrice)
        {
            return IsDouble(aData, out aPrice);
        }

        /// <summary>
        /// 日期：空值为最小日期
        /// </summary>
        public bool IsDate(string aData, out DateTime aDate)
        {
            aDate = DateTime.MinValue;
            if (string.IsNullOrWhiteSpace(aData)) return true;
            return DateTime.TryParse(aData.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.None, out aDate);
        }

        /// <summary>
        /// 投放地域：地域名转为地域编码的 JSON 列表；空值为全部地域
        /// </summary>
        public bool IsLocation(string aData, out string aRegions)
        {
            aRegions = "";
            if (string.IsNullOrWhiteSpace(aData)) return true;
            List<long> _Codes = new List<long>();
            foreach (string _Name in Split(aData))
            {
                RegionItem _Region = RegionFactory.GetRegionByAreaName(_Name);
                if (_Region == null) return false;
                _Codes.Add(_Region.areacode);
            }
            aRegions = JsonHelper.SerializeObject(_Codes);
            return true;
        }

        /// <summary>
        /// 投放时段：计划 Schedule 列的 JSON（PlanScheduleModel 列表）；空值为全部时间
        /// </summary>
        public bool IsSchedule(string aData, out string aSchedule)
        {
            aSchedule = "";
            if (string.IsNullOrWhiteSpace(aData)) return true;
            try
            {
                if (JsonHelper.Deserialize<List<PlanScheduleModel>>(aData) == null) return false;
                aSchedule = aData;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 否定词：每个词取账户词库（JW_NegativeWord）中的ID，存为ID的 JSON 列表；词库中没有的词不可导入
        /// </summary>
        public bool IsKeywords(DBKey aKey, string aData, out string aNegative)
        {
            aNegative = "";
            if (string.IsNullOrWhiteSpace(aData)) return true;
            List<long> _Ids = new List<long>();
            DBHelper _Helper = new DBHelper(aKey);
            foreach (string _Word in Split(aData))
            {
                object _ID = _Helper.ExecuteScalar("SELECT ID FROM JW_NegativeWord WHERE Word = @Word", "@Word", _Word);
                if (_ID == null || _ID == DBNull.Value) return false;
                _Ids.Add(Convert.ToInt64(_ID));
            }
            aNegative = JsonHelper.SerializeObject(_Ids);
            return true;
        }

        /// <summary>
        /// 否定词个数（ID的 JSON 列表）
        /// </summary>
        public int GetNegativeCount(string aNegative)
        {
            if (string.IsNullOrWhiteSpace(aNegative)) return 0;
            List<long> _Ids = JsonHelper.Deserialize<List<long>>(aNegative);
            return _Ids == null ? 0 : _Ids.Count;
        }

        private static IEnumerable<string> Split(string aData)
        {
            return aData.Split(mSplitChars, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).Where(s => s.Length > 0);
        }

        private static bool IsDouble(string aData, out double aValue)
        {
            aValue = 0;
            if (string.IsNullOrWhiteSpace(aData)) return true;
            return double.TryParse(aData.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out aValue);
        }

        private static bool TryGetEnum<T>(string aData, out T aValue) where T : struct, Enum
        {
            aValue = default(T);
            if (string.IsNullOrWhiteSpace(aData)) return false;
            string _Text = aData.Trim();
            foreach (T _Item in Enum.GetValues(typeof(T)))
            {
                if (_Item.GetAttachBinderData() == _Text || _Item.ToString() == _Text)
                {
                    aValue = _Item;
                    return true;
                }
            }
            return false;
        }
    }
}
