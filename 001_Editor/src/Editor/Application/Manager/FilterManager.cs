using Editor.Domain.CommEnum;
using Editor.Domain.Common.Filter;
using Editor.Domain.Common.Report;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Editor.Application.Manager
{
    /// <summary>
    /// 各数据类型的筛选：表头筛选、多行文本搜索、模板搜索（高级搜索）
    /// </summary>
    public class FilterData
    {
        /// <summary>
        /// 表头筛选：数据类型 → 列名 → 筛选
        /// </summary>
        public ConcurrentDictionary<EDataType, ConcurrentDictionary<string, MHeaderSearch>> HeaderSearch { get; } = new ConcurrentDictionary<EDataType, ConcurrentDictionary<string, MHeaderSearch>>();

        /// <summary>
        /// 文本搜索：数据类型 → 条件组
        /// </summary>
        public ConcurrentDictionary<EDataType, SqlWhere> TextSearch { get; } = new ConcurrentDictionary<EDataType, SqlWhere>();

        /// <summary>
        /// 模板搜索：数据类型 → 条件
        /// </summary>
        public ConcurrentDictionary<EDataType, List<SqlWhere>> TemplateSearch { get; } = new ConcurrentDictionary<EDataType, List<SqlWhere>>();

        /// <summary>
        /// 高级模板搜索：数据类型 → 条件
        /// </summary>
        public ConcurrentDictionary<EDataType, List<SqlWhere>> SeniorTemplateSearch { get; } = new ConcurrentDictionary<EDataType, List<SqlWhere>>();
    }

    /// <summary>
    /// 筛选管理：各表格的筛选条件，合成查询条件
    /// </summary>
    public static class FilterManager
    {
        /// <summary>
        /// 文本搜索的列
        /// </summary>
        private static readonly Dictionary<EDataType, SqlColumn> TextSearchColumns = new Dictionary<EDataType, SqlColumn>()
        {
            { EDataType.Plan, new SqlColumn(JW_Plan.Name, JW_Plan.TableName) },
            { EDataType.Group, new SqlColumn(JW_Group.Name, JW_Group.TableName) },
            { EDataType.Idea, new SqlColumn(JW_Idea.Title, JW_Idea.TableName) },
            { EDataType.Keyword, new SqlColumn(JW_Keyword.Word, JW_Keyword.TableName) },
            { EDataType.Sublink, new SqlColumn(JW_Sublink.Desc, JW_Sublink.TableName) },
            { EDataType.Phone, new SqlColumn(JW_Phone.Num, JW_Phone.TableName) },
            { EDataType.Windows, new SqlColumn(JW_Windows.Title1, JW_Windows.TableName) },
            { EDataType.Guides, new SqlColumn(JW_Guides.Title1, JW_Guides.TableName) },
            { EDataType.Lists, new SqlColumn(JW_Lists.Title1, JW_Lists.TableName) },
            { EDataType.Links, new SqlColumn(JW_Links.Text1, JW_Links.TableName) },
            { EDataType.PCShortSublinks, new SqlColumn(JW_PCShortSublinks.Text1, JW_PCShortSublinks.TableName) },
            { EDataType.MobileShortSublinks, new SqlColumn(JW_MobileShortSublinks.Text1, JW_MobileShortSublinks.TableName) },
            { EDataType.ShortGuides, new SqlColumn(JW_ShortGuides.Title1, JW_ShortGuides.TableName) },
            { EDataType.EditorLog, new SqlColumn(JW_OperationLog.LogData, JW_OperationLog.TableName) },
        };

        /// <summary>
        /// 全部筛选
        /// </summary>
        public static FilterData MainFilter { get; } = new FilterData();

        /// <summary>
        /// 表格的报表条件（是否显示报表、日期范围、设备）
        /// </summary>
        public static GridReportFilter ReportFilter { get; } = new GridReportFilter() { StartDate = DateTime.Today.AddDays(-7), EndDate = DateTime.Today.AddDays(-1), DeviceType = EDeviceType.All };

        #region 设置与关闭

        /// <summary>
        /// 设置一列的表头筛选（同一列的筛选被替换）
        /// </summary>
        public static void SetHeaderSearch(EDataType aType, MHeaderSearch aSearch, string aKey, string aName)
        {
            aSearch.Uuid = aKey;
            aSearch.Name = aName;
            MainFilter.HeaderSearch.GetOrAdd(aType, aT => new ConcurrentDictionary<string, MHeaderSearch>())[aKey] = aSearch;
        }

        public static void CloseHeaderSearch(EDataType aType, string aKey)
        {
            ConcurrentDictionary<string, MHeaderSearch> _Searches;
            MHeaderSearch _Removed;
            if (MainFilter.HeaderSearch.TryGetValue(aType, out _Searches))
            {
                _Searches.TryRemove(aKey, out _Removed);
            }
        }

        /// <summary>
        /// 多行文本搜索：任一行匹配即可；精确为等于，否则为包含
        /// </summary>
        public static void SetTextSearch(EDataType aType, List<string> aLines, bool aIsExact)
        {
            SqlColumn _Column = TextSearchColumns[aType];
            List<SqlWhere> _Group = aLines.Where(aLine => !string.IsNullOrWhiteSpace(aLine)).Distinct().Select(aLine => new SqlWhere()
            {
                ConnectionSign = ESqlConnectionSign.OR,
                TableName = _Column.TableName,
                ColumnName = _Column.ColumnName,
                SearchSign = aIsExact ? ESqlSearchSign.Equal : ESqlSearchSign.Like,
                Value = aIsExact ? aLine.Trim() : "%" + aLine.Trim() + "%",
            }).ToList();
            if (_Group.Count == 0)
            {
                CloseTextSearch(aType);
                return;
            }
            MainFilter.TextSearch[aType] = new SqlWhere() { ConnectionSign = ESqlConnectionSign.And, Group = _Group };
        }

        public static void CloseTextSearch(EDataType aType)
        {
            SqlWhere _Removed;
            MainFilter.TextSearch.TryRemove(aType, out _Removed);
        }

        /// <summary>
        /// 设置模板搜索（取代原来的模板搜索）
        /// </summary>
        public static void SetTemplateSearch(EDataType aType, List<SqlWhere> aWheres)
        {
            MainFilter.TemplateSearch[aType] = aWheres;
        }

        public static void CloseTemplateSearch(EDataType aType)
        {
            List<SqlWhere> _Removed;
            MainFilter.TemplateSearch.TryRemove(aType, out _Removed);
        }

        public static void CloseSeniorTemplateSearch(EDataType aType)
        {
            List<SqlWhere> _Removed;
            MainFilter.SeniorTemplateSearch.TryRemove(aType, out _Removed);
        }

        /// <summary>
        /// 关闭该类型的全部筛选
        /// </summary>
        public static void CloseAll(EDataType aType)
        {
            ConcurrentDictionary<string, MHeaderSearch> _Removed;
            MainFilter.HeaderSearch.TryRemove(aType, out _Removed);
            CloseTextSearch(aType);
            CloseTemplateSearch(aType);
            CloseSeniorTemplateSearch(aType);
        }

        #endregion

        #region 查询条件

        /// <summary>
        /// 该类型当前全部筛选合成的查询条件（各筛选之间为“且”）
        /// </summary>
        public static List<SqlWhere> GetFilterSql(EDataType aType)
        {
            List<SqlWhere> _Wheres = new List<SqlWhere>();
            ConcurrentDictionary<string, MHeaderSearch> _Headers;
            if (MainFilter.HeaderSearch.TryGetValue(aType, out _Headers))
            {
                foreach (MHeaderSearch _Search in _Headers.Values)
                {
                    foreach (MHeaderSearchItem _Item in _Search.SearchItems ?? new List<MHeaderSearchItem>())
                    {
                        SqlWhere _Where = HeaderItemToWhere(_Item);
                        if (_Where != null)
                        {
                            _Wheres.Add(_Where);
                        }
                    }
                }
            }
            SqlWhere _Text;
            if (MainFilter.TextSearch.TryGetValue(aType, out _Text))
            {
                _Wheres.Add(_Text);
            }
            List<SqlWhere> _Template;
            if (MainFilter.TemplateSearch.TryGetValue(aType, out _Template) && _Template != null && _Template.Count > 0)
            {
                _Wheres.Add(new SqlWhere() { ConnectionSign = ESqlConnectionSign.And, Group = _Template });
            }
            if (MainFilter.SeniorTemplateSearch.TryGetValue(aType, out _Template) && _Template != null && _Template.Count > 0)
            {
                _Wheres.Add(new SqlWhere() { ConnectionSign = ESqlConnectionSign.And, Group = _Template });
            }
            return _Wheres;
        }

        /// <summary>
        /// 一个表头筛选项的条件：多个值之间为“或”，包含为模糊匹配，区间取前两个值
        /// </summary>
        private static SqlWhere HeaderItemToWhere(MHeaderSearchItem aItem)
        {
            List<object> _Values = aItem.ValueList ?? new List<object>();
            if (_Values.Count == 0)
            {
                return null;
            }
            if (aItem.SearchSign == ESqlSearchSign.BetweenAnd)
            {
                if (_Values.Count < 2)
                {
                    return null;
                }
                return new SqlWhere() { ConnectionSign = ESqlConnectionSign.And, TableName = aItem.TableName, ColumnName = aItem.SearchName, SearchSign = ESqlSearchSign.BetweenAnd, Value = _Values[0], EndValue = _Values[1] };
            }
            ESqlSearchSign _Sign = aItem.SearchSign == ESqlSearchSign.Contain ? ESqlSearchSign.Equal : aItem.SearchSign;
            bool _Like = _Sign == ESqlSearchSign.Like || _Sign == ESqlSearchSign.NotLike;
            List<SqlWhere> _Group = _Values.Select(aValue => new SqlWhere()
            {
                ConnectionSign = ESqlConnectionSign.OR,
                TableName = aItem.TableName,
                ColumnName = aItem.SearchName,
                SearchSign = _Sign,
                Value = _Like ? "%" + aValue + "%" : aValue,
            }).ToList();
            return new SqlWhere() { ConnectionSign = ESqlConnectionSign.And, Group = _Group };
        }

        #endregion
    }
}
